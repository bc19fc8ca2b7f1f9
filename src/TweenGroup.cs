/*
 * Gathers TweenBase components under this object at Awake, marks each as group-played, and exposes
 * them with an Inspector-set duration and finish callback.
 */
using System;
using UnityEngine;

[AddComponentMenu("PS Tween/Tween Group")]
public class TweenGroup : MonoBehaviour
{
	public TweenBase[] TweenArray
	{
		get { return tweenArray_; }
	}

	public float Duration
	{
		get { return duration_; }
	}

	void Awake()
	{
		tweenArray_ = transform.GetComponentsInChildren<TweenBase>();

		if (tweenArray_ != null)
		{
			if(tweenArray_.Length > 0)
			{
				for (int index = 0; index < tweenArray_.Length; index++)
				{
					tweenArray_[index].isGroupPlay_ = true;
				}
			}
		}
	}

	/// <summary>
	/// Invokes finishAction_ when set, which TweenGroupSet assigns before a sequential step.
	/// </summary>
	public void OnTimeOver()
	{
		if (finishAction_ != null)
		{
			finishAction_();
		}
	}

	[SerializeField] float duration_;

	TweenBase[] tweenArray_;

	int currentGroupIndex_;

	public Action finishAction_;
}
