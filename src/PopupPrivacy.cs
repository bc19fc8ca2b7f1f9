/*
 * A privacy agreement popup: Init fills its text with the localized agreement string, and Hide
 * destroys the popup object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupPrivacy : ShowUI
{
	[SerializeField]
	private Text contentTex;

	public override void Init()
	{
		contentTex.text = Localization.instance.Get("setting_agreement");
	}

	public override void Hide()
	{
		if (this != null && gameObject != null)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
