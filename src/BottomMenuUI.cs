using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bottom menu ("UI_Root_BottomMenu"): a tab a screen, the one last turned on marked.
/// </summary>
public class BottomMenuUI : ShowUI
{
    public Button[] m_tabBtns;
    public GameObject[] m_tabOnObjs;

    // The screen that each tab opens, in the order of the tabs.
    static readonly CheckUISceneState[] tabStates =
    {
        CheckUISceneState.QUEST, CheckUISceneState.MUSIC_SELECT, CheckUISceneState.SHOP, CheckUISceneState.QUICK_MATCHING
    };

    int lastOnIdx;

    public int LastOnIdx { get { return lastOnIdx; } }

    public override void Init()
    {
        for (int i = 0; i < m_tabBtns.Length; i++)
        {
            int idx = i;
            m_tabBtns[i].onClick.RemoveAllListeners();
            m_tabBtns[i].onClick.AddListener(() => OnClickTab(idx));
        }
    }

    void OnClickTab(int idx)
    {
        SetToggleOn(idx, true);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(tabStates[idx]);
    }

    /// <summary>Marks a tab on (the others off) or off, without changing the screen.</summary>
    public void SetToggleOn(int idx, bool on)
    {
        if (on)
        {
            for (int i = 0; i < m_tabOnObjs.Length; i++)
            {
                m_tabOnObjs[i].SetActive(false);
            }
            lastOnIdx = idx;
        }
        m_tabOnObjs[idx].SetActive(on);
    }

    public override void Show()
    {
        m_rootObj.SetActive(true);
    }

    public void Show(BOTTOM_MENU_INDEX index)
    {
        Show();
        SetToggleOn((int)index, true);
    }

    public override void Hide()
    {
        m_rootObj.SetActive(false);
    }
}
