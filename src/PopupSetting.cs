using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings popup ("PopupSetting") from the top bar: the colour helper (blocks drawn in
/// plain black and white), kept in PlayerPrefs, and the privacy terms (PopupPrivacy).
/// </summary>
public class PopupSetting : ShowUI
{
    const string ColorHelperKey = "color_helper";

    public Button m_btnColorHelper;
    public Text m_txtColorHelper;
    public Button m_btnClose;
    public Button m_btnPrivacy;

    int m_lastIdx;

    public static bool IsColorHelperOn()
    {
        return PlayerPrefs.GetInt(ColorHelperKey, 0) == 1;
    }

    public override void Init()
    {
        m_btnColorHelper.onClick.RemoveAllListeners();
        m_btnColorHelper.onClick.AddListener(() =>
        {
            PlayerPrefs.SetInt(ColorHelperKey, IsColorHelperOn() ? 0 : 1);
            PlayerPrefs.Save();
            Refresh();
        });
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
        m_btnPrivacy.onClick.RemoveAllListeners();
        m_btnPrivacy.onClick.AddListener(() => ShowUI.InstantiateUI<PopupPrivacy>("PopupPrivacy"));
        Refresh();
    }

    /// <summary>The bottom menu's tab that was on when the popup opened; it is on again when the popup closes.</summary>
    public void SetLastIdx(int idx)
    {
        m_lastIdx = idx;
    }

    void Refresh()
    {
        m_txtColorHelper.text = Localization.instance.Get(IsColorHelperOn() ? "setting_on" : "setting_off");
    }

    public override void Show()
    {
        m_rootObj.SetActive(true);
    }

    public override void Hide()
    {
        ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu").SetToggleOn(m_lastIdx, true);
        m_rootObj.SetActive(false);
    }
}
