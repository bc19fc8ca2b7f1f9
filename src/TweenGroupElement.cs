/*
 * Pairs a TweenGroup with a flag choosing sequential or parallel play.
 */
using System;
using UnityEngine;

[Serializable]
public class TweenGroupElement
{
	[SerializeField]
	public TweenGroup groupObject_;

	[SerializeField]
	public bool isSequence_ = true;
}
