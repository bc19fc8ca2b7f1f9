/*
 * Shows a friend's mail. SetContents stores the friend's uid and the mail text. Init wires the
 * send button to open a PopupSendMail for that uid and then destroy this popup. Hide also destroys
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupReadMail : ShowUI
{
    public Button closeXBtn;
    public Button sendBtn;
    [SerializeField]
    private Text contentTex;

    private ulong friendUid;
    private FriendData curData;
    private string mail_contents_text = string.Empty;

    public override void Init()
    {
        sendBtn.onClick.RemoveAllListeners();
        // friendUid is read only when the button is clicked, so SetContents may be called after
        // Init.
        sendBtn.onClick.AddListener(() =>
        {
            PopupSendMail _popup = ShowUI.InstantiateUI<PopupSendMail>("PopupMailSend");
            _popup.SetFriendUid(friendUid);
            Destroy(gameObject);
        });
    }

    public void SetContents(ulong uid, string contents)
    {
        friendUid = uid;
        contentTex.text = contents;
    }

    public override void Hide()
    {
        if (this != null && base.gameObject != null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
