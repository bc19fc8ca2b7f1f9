using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared message popup, made once from the view "PopupUI" in Resources (it is needed before
/// any bundle is downloaded) and shown again for each message.
/// </summary>
public class PopupUI : MonoBehaviour
{
    public Text titleLabel;
    public Text msgLabel;
    public Button confirmBtn;
    public Text confirmBtnLabel;
    public Button closeBtn;

    static PopupUI s_popup;

    public static PopupUI ShowPopup(string title, string msg)
    {
        if (s_popup == null)
        {
            s_popup = Instantiate(Resources.Load<GameObject>("PopupUI")).GetComponent<PopupUI>();
            DontDestroyOnLoad(s_popup.gameObject);
        }
        s_popup.titleLabel.text = title;
        s_popup.msgLabel.text = msg;
        s_popup.closeBtn.onClick.RemoveAllListeners();
        s_popup.closeBtn.gameObject.SetActive(false);
        s_popup.gameObject.SetActive(true);
        return s_popup;
    }

    public void Hide(bool immediate)
    {
        gameObject.SetActive(false);
    }

    public void ShowCloseBtn(Action onClose)
    {
        closeBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.AddListener(() => onClose());
        closeBtn.gameObject.SetActive(true);
    }

    public void HideCloseBtn()
    {
        closeBtn.gameObject.SetActive(false);
    }
}
