/*
 * Shows a short text popup that closes itself: enabling or showing it resets the timer and
 * opacity, Update counts up to AutoCloseTime, fades the popup during the last 0.24 seconds, then
 * calls Hide, which deactivates the ShowUI root.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class UI_InstanceMsg : ShowUI
{
	public GameObject m_Popup;

	public Text m_Text;

	public CanvasGroup m_CanvasGroup;

	/// <summary>
	/// Seconds before Update hides the popup; SetAutoCloseTime changes it without resetting the
	/// running timer.
	/// </summary>
	public float AutoCloseTime = 3.5f;

	private float m_fTime;

	private void OnEnable()
	{
		m_fTime = 0f;
		m_Text.color = Color.white;
		if (m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = 1f;
		}
	}

	public override void Init()
	{
		base.Init();
	}

	public void SetTopAlign(bool isTop)
	{
		RectTransform rect = m_Popup.GetComponent<RectTransform>();
		if (rect != null)
		{
			if (isTop)
			{
				rect.localPosition = new Vector3(rect.localPosition.x, 280f, rect.localPosition.z);
			}
			else
			{
				rect.localPosition = new Vector3(rect.localPosition.x, 154f, rect.localPosition.z);
			}
		}
	}

	public void SetTextKey(string key)
	{
		m_Text.text = Localization.instance.Get(key);
		SetPopupSize(m_Text.text);
	}

	public void SetText(string text)
	{
		m_Text.text = text;
		SetPopupSize(text);
	}

	public override void Show()
	{
		base.Show();
		m_rootObj.gameObject.SetActive(true);
		m_Text.color = Color.white;
		m_fTime = 0f;
		if (m_CanvasGroup != null)
		{
			m_CanvasGroup.alpha = 1f;
		}
	}

	public void SetAutoCloseTime(float autoclosetime)
	{
		AutoCloseTime = autoclosetime;
	}

	public void SetPopupSize(string text)
	{
		string[] lines = text.Split('\n');
		int maxLength = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length > maxLength)
			{
				maxLength = lines[i].Length;
			}
		}
		// Width grows by 30 for each character past 20 in the longest line, capped at 15 extra
		// characters, and height is 60 per line; for example, a 25-character line plus a short one
		// gives 750 by 120.
		int extraChars = 0;
		if (maxLength >= 21)
		{
			extraChars = maxLength - 20;
		}
		extraChars = Mathf.Min(extraChars, 15);
		RectTransform rect = m_Popup.GetComponent<RectTransform>();
		if (rect != null)
		{
			rect.sizeDelta = new Vector2(extraChars * 30 + 600, 60 * lines.Length);
		}
	}

	private IEnumerator TimeDisable(float delay)
	{
		yield return new WaitForSeconds(delay);
		base.gameObject.SetActive(false);
	}

	private IEnumerator AnimationDisable(float delay)
	{
		yield return new WaitForSeconds(delay);
		Animator[] animators = GetComponentsInChildren<Animator>(true);
		if (0 < animators.Length)
		{
			animators[0].enabled = false;
		}
	}

	public void Hide()
	{
		StopAllCoroutines();
		m_rootObj.gameObject.SetActive(false);
	}

	private void Update()
	{
		m_fTime += Time.deltaTime;
		if (m_fTime >= AutoCloseTime)
		{
			Hide();
		}
		else if (m_fTime >= AutoCloseTime - 0.24f)
		{
			// With AutoCloseTime 3.5, fading starts at 3.26: text alpha goes from 0.9 there to 0
			// at 3.38, and the CanvasGroup value reaches 1 at 3.38 and 0 at 3.5.
			m_Text.color = new Color(m_Text.color.r, m_Text.color.g, m_Text.color.b, Mathf.Max(0f, 0.9f * (AutoCloseTime - m_fTime - 0.12f) / 0.12f));
			if (m_CanvasGroup != null)
			{
				m_CanvasGroup.alpha = Mathf.Max(0f, (AutoCloseTime - m_fTime) / 0.12f);
			}
		}
	}
}
