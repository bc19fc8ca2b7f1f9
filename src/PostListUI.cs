/*
 * Init(list) makes one row per mail from the hidden template and binds each row's click to
 * ReadMail. ReadMail sends the receive request; when the reply holds "result", it refreshes the
 * player's data from it, drops the mail from postList and removes its row, then opens the read
 * popup. The parameterless Init only wires the close button.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mailbox, in the order it is given (newest first). Reading a mail receives it (a heart mail
/// adds its heart) and opens it, with a reply; the top bar's mail mark goes off with the last one.
/// </summary>
public class PostListUI : ShowUI
{
    public GameObject m_scrollItemParent;
    public GameObject m_scrollItem;
    public Text txt_no_mail;
    public Button m_btnClose;

    private List<PostMessageData> postList = new List<PostMessageData>();

    public override void Init()
    {
        m_btnClose.onClick.RemoveAllListeners();
        m_btnClose.onClick.AddListener(Hide);
    }

    public void Init(List<PostMessageData> list)
    {
        postList = list;
        m_scrollItem.SetActive(false);
        for (int i = 0; i < postList.Count; i++)
        {
            PostMessageData mail = postList[i];
            GameObject row = UnityUtil.Attach(m_scrollItemParent, m_scrollItem);
            row.GetComponentInChildren<Text>().text = mail.ProfileName + " - " + Localization.instance.Get("mail_" + mail.PostType);
            // mail and row are declared inside the loop, so each row's delegate keeps its own pair
            // and reads the mail it was made for.
            row.GetComponent<Button>().onClick.AddListener(delegate { ReadMail(mail, row); });
        }
        txt_no_mail.gameObject.SetActive(postList.Count == 0);
    }

    private void ReadMail(PostMessageData mail, GameObject row)
    {
        WebManager.Instance.GAME_REQ_RECEIVE_MAIL(mail.Post_UId, mail.FromUser, PlayerInfo.Instance.GetUuid, delegate(string result)
        {
            Dictionary<string, object> root = Json.Deserialize(result) as Dictionary<string, object>;
            // A reply without "result" returns early: the mail stays in postList and its row stays
            // on screen, so the player can tap it again.
            if (!root.ContainsKey("result"))
            {
                return;
            }
            PlayerInfo.Instance.SetUserInfoJson(root["result"] as Dictionary<string, object>);
            postList.Remove(mail);
            Destroy(row);
            txt_no_mail.gameObject.SetActive(postList.Count == 0);
            // The top bar is asked to recheck its mail mark only once the last mail is gone.
            if (postList.Count == 0)
            {
                TopPanelUI.InstantiateUI(false).CheckMail();
            }
            PopupReadMail popup = ShowUI.InstantiateUI<PopupReadMail>("PopupReadMail");
            popup.SetContents(mail.FromUser, mail.Contents);
        });
    }

    public override void Hide()
    {
        Destroy(gameObject);
    }
}
