using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game screen on "UI_Root": the colour buttons, the score, combo, accuracy and match
/// labels, and the glitch banners. Init hands the buttons to the game and marks the screen ready.
/// </summary>
public class InGameUI : SingletonGameObject<InGameUI>
{
    public GameObject m_ingamePanel;
    public List<InGameBtnEvent> m_btnEventList = new List<InGameBtnEvent>();

    public GlitchEffect m_glitchEffect;
    public GlitchEffect m_glitchMultiEffect;
    public GlitchEffect m_perfectEffect;

    public Text m_system_label;
    public Text m_score_label;
    public Text m_sum_combo_lable;
    public Text m_combo_lable;
    public Text m_special_label;
    public Text m_accuracy_label;
    public Text m_miss_label;
    public Text m_multi_miss_label;
    public Text m_timeLap_label;
    public Text m_friend_label;
    public Text m_friend_score_label;
    public Text m_friend_combo_label;
    public Text m_friend_accuracy_label;

    public bool IsInit { get; private set; }
    public bool IsTutoMode { get; set; }

    public List<InGameBtnEvent> GetBtnEventList
    {
        get { return m_btnEventList; }
    }

    public void Init(Action buttonSetting)
    {
        IsInit = false;
        if (buttonSetting != null)
        {
            buttonSetting();
        }
        IsInit = true;
    }

    public void SetInGameMode()
    {
        m_ingamePanel.SetActive(true);
    }

    public void HideAll()
    {
        m_ingamePanel.SetActive(false);
    }

    public void SetSystemText(string text)
    {
        m_system_label.text = text;
    }
}
