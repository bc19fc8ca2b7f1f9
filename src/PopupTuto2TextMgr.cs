using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The perfect tutorial on "UIRoot_Tuto2": its texts one a press of next; after the last the
/// perfect tutorial is marked done and the popup goes.
/// </summary>
public class PopupTuto2TextMgr : MonoSingleton<PopupTuto2TextMgr>
{
    public Text m_text;
    public Button m_nextBtn;
    public string[] m_textKeys;

    private int step = 0;

    public void Show()
    {
        step = 0;
        m_text.text = Localization.instance.Get(m_textKeys[step]);
        m_nextBtn.onClick.RemoveAllListeners();
        m_nextBtn.onClick.AddListener(Next);
    }

    void Next()
    {
        step++;
        if (step < m_textKeys.Length)
        {
            m_text.text = Localization.instance.Get(m_textKeys[step]);
            return;
        }
        SingletonTemplate<PlayerInfo>.Instance.SetTutoFinish(TUTORIAL_INDEX.PERFECT_TUTORIAL);
        Destroy(transform.root.gameObject);
    }
}
