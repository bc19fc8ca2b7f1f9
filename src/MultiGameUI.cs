using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The match's screen ("UI_MultiGame"): the last messages, the emoji the other player sent, and
/// this player's emoji buttons.
/// </summary>
public class MultiGameUI : ShowUI
{
    const int MAX_MSG = 3;

    public Text m_msgText;
    public Text m_emojiText;

    readonly List<string> messages = new List<string>();

    public void AddTxtMsg(string msg)
    {
        messages.Add(msg);
        if (messages.Count > MAX_MSG)
            messages.RemoveAt(0);
        m_msgText.text = string.Join("\n", messages);
    }

    public void AddEmoji(EMOJI_IDX emoji)
    {
        m_emojiText.text = emoji.ToString();
    }

    public override void Show()
    {
        m_rootObj.SetActive(true);
    }

    /// <summary>Hidden at the match's end; the next match starts with no message or emoji.</summary>
    public override void Hide()
    {
        messages.Clear();
        m_msgText.text = string.Empty;
        m_emojiText.text = string.Empty;
        m_rootObj.SetActive(false);
    }
}
