/*
 * A yes/no confirmation popup. Init(funcYes, funcNo) sets the localized title, unlocks UI input,
 * shows both buttons, hides the loading animation and wires each button to its callback followed
 * by Hide. Hide runs the optional callback from SetCloseFunc and then destroys the whole object,
 * while HideObject only deactivates the root.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable 414

public class PopupConfirm : ShowUI
{
	public Text m_txtTitle;
	public Text m_txtContents;
	public AnimatedButton m_btnYes;
	public AnimatedButton m_btnNo;
	private UnityAction closeFunc;
	public GameObject loadingAniObj;
	
	
	private int m_lastMenu;

	public int GetLastIDX
	{
		get
		{
			return this.m_lastMenu;
		}
	}

	public void SetLastIdx(int idx)
	{
		this.m_lastMenu = idx;
	}



	public override void Init()
	{
		this.m_txtTitle.text = Localization.instance.Get("warning_confirm");
	}

	

	public void Init(UnityAction funcYes, UnityAction funcNo)
	{
		this.m_txtTitle.text = Localization.instance.Get("warning_confirm");
		MonoSingleton<LockObject>.instance.UnlockUIObject();

		this.m_btnYes.gameObject.SetActive(true);
		this.m_btnNo.gameObject.SetActive(true);
		loadingAniObj.gameObject.SetActive(false);

		this.m_btnYes.onClick.RemoveAllListeners();
		this.m_btnNo.onClick.RemoveAllListeners();

		if (this.m_btnYes != null)
		{
			this.m_btnYes.onClick.AddListener(funcYes);
			// Hide is added after the caller's callback, so the callback runs first and the popup
			// is destroyed afterward.
			this.m_btnYes.onClick.AddListener(new UnityAction(this.Hide));
		}
		if (this.m_btnNo != null)
		{
			this.m_btnNo.onClick.AddListener(funcNo);
			this.m_btnNo.onClick.AddListener(new UnityAction(this.Hide));
		}
	}

	public override void Show()
	{
		this.m_rootObj.SetActive(true);
	}

	public void HideYesNoBtn()
	{
		this.m_btnYes.gameObject.SetActive(false);
		this.m_btnNo.gameObject.SetActive(false);
	}

	public void ShowLoadingObj()
	{
		this.loadingAniObj.gameObject.SetActive(true);
	}

	public void SetCloseFunc(UnityAction func)
	{
		closeFunc = func;
	}

	public void HideObject()
	{
		this.m_rootObj.SetActive(false);
	}

	public override void Hide()
	{
		// closeFunc is optional; it runs before Destroy, whether Yes, No or a direct Hide call
		// closes the popup.
		if( this.closeFunc != null)
		{
			this.closeFunc();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

}
