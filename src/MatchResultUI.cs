using UnityEngine.UI;

/// <summary>
/// The popup of a match found ("MatchResultUI"): the song's title and the opponent.
/// </summary>
public class MatchResultUI : ShowUI
{
    public Text m_titleText;
    public Text m_userText;
    public Image m_userImg;

    public void SetTitle(string title)
    {
        m_titleText.text = title;
    }

    public void SetUser(ulong uid)
    {
        string key = uid.ToString();
        m_userText.text = QuestManager.GetInstance().GetProfileName(key);
        if (QuestManager.GetInstance().dicProfileImg.ContainsKey(key))
            m_userImg.sprite = QuestManager.GetInstance().dicProfileImg[key];
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
