/*
 * Call SetFriendUid before the send button is pressed, since SendMail posts to whatever uid is
 * stored. Init empties the text and rebinds both buttons, removing old listeners so a repeated
 * Init binds each only once.
 */
using UnityEngine.UI;

/// <summary>
/// Writes a mail to a friend ("PopupMailSend"): the text goes to the server on send.
/// </summary>
public class PopupSendMail : ShowUI
{
    public InputField m_input;
    public Button m_btnSend;
    public Button m_btnClose;

    private ulong friendUid;

    public override void Init()
    {
        m_input.text = string.Empty;
        m_btnSend.onClick.RemoveAllListeners();
        m_btnSend.onClick.AddListener(SendMail);
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
    }

    public void SetFriendUid(ulong uid)
    {
        friendUid = uid;
    }

    private void SendMail()
    {
        // Empty text sends nothing and leaves the popup open.
        if (string.IsNullOrEmpty(m_input.text))
        {
            return;
        }
        WebManager.Instance.GAME_REQ_SENDMAIL(PlayerInfo.Instance.GetUuid, friendUid, m_input.text, delegate(string result)
        {
            int err;
            // The popup closes only on a reply without error; otherwise it stays open with the
            // text kept.
            if (!WebManager.Instance.HasError(result, out err))
            {
                Hide();
            }
        });
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
