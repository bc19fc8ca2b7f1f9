using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial stage's texts (localization keys), one step after another as the tower goes.
/// </summary>
public class PopupTutoTextMgr : MonoBehaviour
{
    public Text m_text;
    public string[] m_textKeys;

    public void Show()
    {
        gameObject.SetActive(true);
        SetProgress(0f);
    }

    /// <summary>
    /// Shows the step of the share of the tower broken (0 to 1).
    /// </summary>
    public void SetProgress(float progress)
    {
        int step = Mathf.Min((int)(progress * m_textKeys.Length), m_textKeys.Length - 1);
        m_text.text = Localization.instance.Get(m_textKeys[step]);
    }
}
