/*
 * Fills one row of the friends list from a FriendData and wires its buttons: sending a heart,
 * reading or writing mail, starting a friend match and accepting a friend request. SetUI must run
 * first, because every handler reads the FriendData it stores in curData; SetRequestAccept then
 * turns the row into a request row. Server replies arrive in WebManager callbacks as JSON parsed
 * with MiniJSON. Profile pictures and names are cached in QuestManager's dictionaries, keyed by
 * the friend's uid as a string, and StartGetProfileImg also fills that picture cache.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFriendItem : MonoBehaviour, UIButtonInterface
{
	public delegate void ItemClick();

	public Button m_selectBtn;

	public Button m_sendMailBtn;

	public Button m_openGameBtn;

	public Button m_requestAcceptBtn;

	public Text m_txt_titleLabel;

	public Text m_txt_level;

	public Text m_txt_contents;

	public Image m_profileImg;

	public GameObject m_sendDisable;

	public GameObject m_clickthis;

	public ItemClick clickFunc;

	private FriendData curData;

	/// <summary>
	/// Set by OnDrag and cleared by the next release, so a release that ends a drag can be told
	/// apart from a plain release.
	/// </summary>
	private bool bNowDrag;

	public void SetUI(FriendData data, UnityEngine.Events.UnityAction onclick)
	{
		curData = data;
		if (!InGameManager.network_testmode)
		{
			// In network test mode the overlay keeps whatever state it had.
			m_sendDisable.SetActive(!data.CanSend);
		}
		m_selectBtn.enabled = data.CanSend;
		m_txt_titleLabel.text = data.SocialName;
		// Shows the span from the friend's DateLogin to the player's LastLoginTime; for example, a
		// friend at 10:00 and a player at 12:30 give 2 h 30 min, which UnityUtil formats.
		m_txt_contents.text = UnityUtil.GetRemainTimeString(System.TimeSpan.FromTicks(SingletonTemplate<PlayerInfo>.Instance.LastLoginTime.Ticks) - System.TimeSpan.FromTicks(data.DateLogin.Ticks), 3);
		m_txt_level.text = "Lv." + data.Level;
		// Uses a cached sprite stored under the uid string; otherwise FacebookUtil's coroutine
		// loads ProfileImgName into m_profileImg.
		if (QuestManager.GetInstance().dicProfileImg.ContainsKey(data.UId.ToString()))
		{
			m_profileImg.sprite = QuestManager.GetInstance().dicProfileImg[data.UId.ToString()];
		}
		else
		{
			StartCoroutine(MonoSingleton<FacebookUtil>.instance.StartGetProfileImg(data.ProfileImgName, m_profileImg, null));
		}
		// A cached name replaces SocialName.
		if (QuestManager.GetInstance().dicProfileName.ContainsKey(data.UId.ToString()))
		{
			m_txt_titleLabel.text = QuestManager.GetInstance().dicProfileName[data.UId.ToString()];
		}
		if (m_requestAcceptBtn != null)
		{
			m_requestAcceptBtn.gameObject.SetActive(false);
		}
		if (m_openGameBtn != null)
		{
			m_openGameBtn.gameObject.SetActive(true);
		}
		// Listeners are cleared first because SetUI can run again on the same row, as ParseResult
		// does; without this, each call would add one more heart request per click.
		m_selectBtn.onClick.RemoveAllListeners();
		m_selectBtn.onClick.AddListener(onclick);
		// Runs after the caller's onclick and reads curData at click time; once the server
		// answers, the row shows the heart as sent and curData.CanSend becomes false.
		m_selectBtn.onClick.AddListener(delegate
		{
			WebManager.Instance.GAME_REQ_SENDHEART(SingletonTemplate<PlayerInfo>.Instance.GetUuid, curData.UId, SingletonTemplate<PlayerInfo>.Instance.GetProfileImg, SingletonTemplate<PlayerInfo>.Instance.GetProfileName, delegate
			{
				m_sendDisable.SetActive(true);
				curData.CanSend = false;
			});
		});
		m_sendMailBtn.onClick.RemoveAllListeners();
		m_sendMailBtn.onClick.AddListener(delegate
		{
			StartCoroutine(CheckCanSendMail(curData.UId));
		});
		if (m_openGameBtn != null)
		{
			m_openGameBtn.onClick.RemoveAllListeners();
			m_openGameBtn.onClick.AddListener(delegate
			{
				// This handler uses the data argument captured when SetUI ran, not curData.
				SingletonGameObject<InGameManager>.Instance.SetGameMode(GAME_MODE.MULTI);
				InGameManager.friend_uuid = data.UId.ToString();
				MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.QUICK_FRIEND_MATCHING);
				ShowUI.GetInstanceUI<FriendsListUI>("FriendsListUI").Hide();
			});
		}
	}

	private IEnumerator CheckCanSendMail(ulong friendUid)
	{
		bool waiting = true;
		bool bSend = false;
		WebManager.Instance.GAME_REQ_GETMAIL(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string jsonResult)
		{
			Dictionary<string, object> root = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> mails = root["result"] as List<object>;
				bool hasMail = false;
				for (int l = 0; l < mails.Count; l++)
				{
					Dictionary<string, object> mailObj = mails[l] as Dictionary<string, object>;
					PostMessageData mail = TopPanelUI.ObjToPostMessageData(mailObj);
					// Each mail of type "mail" from this friend is received and opens its own
					// PopupReadMail, and finding any such mail skips the sent check, so the write
					// popup is not offered.
					if (mail.FromUser == friendUid && mail.PostType == "mail")
					{
						WebManager.Instance.GAME_REQ_RECEIVE_MAIL(mail.Post_UId, mail.FromUser, SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate
						{
							PopupReadMail popupReadMail = ShowUI.InstantiateUI<PopupReadMail>("PopupReadMail");
							popupReadMail.SetContents(friendUid, mailObj["mail_contents"].ToString());
							waiting = false;
							bSend = false;
						});
						hasMail = true;
					}
				}
				if (!hasMail)
				{
					// With no mail from the friend, the server is asked whether the player already
					// sent one: a non-empty list shows a warning, and an empty list allows
					// writing.
					WebManager.Instance.GAME_REQ_CHECK_SEND_MAIL(SingletonTemplate<PlayerInfo>.Instance.GetUuid, friendUid, delegate(string result)
					{
						Dictionary<string, object> sentResult = Json.Deserialize(result) as Dictionary<string, object>;
						if (sentResult.ContainsKey("result"))
						{
							List<object> sentList = sentResult["result"] as List<object>;
							if (sentList.Count > 0)
							{
								waiting = false;
								bSend = false;
								PopupConfirm popupConfirm = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
								popupConfirm.m_txtContents.text = Localization.instance.Get("help_warning_send");
								popupConfirm.HideYesNoBtn();
							}
							else
							{
								waiting = false;
								bSend = true;
							}
						}
						else
						{
							waiting = false;
						}
					});
				}
			}
			else
			{
				waiting = false;
			}
		});
		// waiting is only cleared inside the callbacks; a reply without a "result" key clears it
		// with nothing to show.
		while (waiting)
		{
			yield return null;
		}
		// bSend is true only in the empty sent-list branch, so the write popup opens only after
		// that check passes.
		if (bSend)
		{
			PopupSendMail popupSendMail = ShowUI.InstantiateUI<PopupSendMail>("PopupMailSend");
			popupSendMail.SetFriendUid(curData.UId);
		}
	}

	public IEnumerator StartGetProfileImg(string profilePath)
	{
		// The cache key is the file name without ".png"; for example, "42.png" becomes "42", which
		// matches the uid string that SetUI looks up.
		string uuid = profilePath.Replace(".png", string.Empty);
		Texture2D tex = new Texture2D(64, 64);
		WWW www = new WWW("http://profiles.example:3000/uploads/" + profilePath);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			yield return null;
			www.LoadImageIntoTexture(tex);
			Sprite spr = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0f, 0f));
			m_profileImg.sprite = spr;
			// The first sprite stored under a key is kept, and later downloads only update this
			// row.
			if (!QuestManager.GetInstance().dicProfileImg.ContainsKey(uuid))
			{
				QuestManager.GetInstance().dicProfileImg.Add(uuid, spr);
			}
		}
		else
		{
			// On a failed download the unused texture is destroyed and the row's picture stays
			// unchanged.
			Destroy(tex);
		}
		www.Dispose();
	}

	public void OnPress(bool isPress)
	{
		if (!isPress && bNowDrag)
		{
			bNowDrag = false;
		}
		else if (!isPress && !SingletonGameObject<InGameManager>.Instance.bNowLoading)
		{
		}
	}

	private void OnDrag(Vector2 delta)
	{
		bNowDrag = true;
	}

	public void ShowClickThis()
	{
		m_clickthis.SetActive(true);
	}

	/// <summary>
	/// Reads curData, so it must follow SetUI; without m_requestAcceptBtn the row is left
	/// untouched.
	/// </summary>
	public void SetRequestAccept()
	{
		if (m_requestAcceptBtn != null)
		{
			m_txt_titleLabel.text = string.Format(Localization.instance.Get("receive_friend_request"), curData.SocialName);
			m_txt_level.text = string.Empty;
			m_requestAcceptBtn.gameObject.SetActive(true);
			if (m_openGameBtn != null)
			{
				m_openGameBtn.gameObject.SetActive(false);
			}
			m_requestAcceptBtn.onClick.RemoveAllListeners();
			m_requestAcceptBtn.onClick.AddListener(delegate
			{
				// An empty own profile name is sent as "-".
				string profileName = ((!string.IsNullOrEmpty(SingletonTemplate<PlayerInfo>.Instance.GetProfileName)) ? SingletonTemplate<PlayerInfo>.Instance.GetProfileName : "-");
				WebManager.Instance.GAME_REQ_SEND_FRIEND_REQUEST(SingletonTemplate<PlayerInfo>.Instance.GetUuid, curData.UId, profileName, delegate(string result)
				{
					ParseResult(result);
				});
			});
		}
	}

	public void ParseResult(string result)
	{
		Dictionary<string, object> root = Json.Deserialize(result) as Dictionary<string, object>;
		if (root.ContainsKey("result"))
		{
			Dictionary<string, object> resultDict = root["result"] as Dictionary<string, object>;
			// A reply without "code" counts as success; here "result" must be a JSON object, not
			// the lists that the other replies carry.
			if (!resultDict.ContainsKey("code"))
			{
				if (resultDict.ContainsKey("from_uuid") && resultDict.ContainsKey("to_uuid") && curData != null)
				{
					PopupConfirm popupConfirm = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
					popupConfirm.m_txtContents.text = string.Format(Localization.instance.Get("send_friend_request"), curData.SocialName);
					popupConfirm.HideYesNoBtn();
				}
				// A reply carrying the player's friend list replaces FriendUidList with its parsed
				// uids, with any that fail to parse stored as 0. SetUI then runs again with an
				// empty click handler, which hides the accept button and shows the game button
				// again.
				if (resultDict.ContainsKey("uuid") && resultDict.ContainsKey("friends"))
				{
					List<object> friends = resultDict["friends"] as List<object>;
					SingletonTemplate<PlayerInfo>.Instance.FriendUidList.Clear();
					foreach (object item in friends)
					{
						ulong uid = 0uL;
						ulong.TryParse(item.ToString(), out uid);
						SingletonTemplate<PlayerInfo>.Instance.FriendUidList.Add(uid);
					}
					FriendResultUI friendResultUI = ShowUI.InstantiateUI<FriendResultUI>("FriendResultUI");
					friendResultUI.SetUser(curData.UId);
					curData.CanSend = true;
					SetUI(curData, delegate
					{
					});
				}
			}
			else if (resultDict.ContainsKey("code"))
			{
				int code = System.Convert.ToInt32(resultDict["code"]);
				// Only code 414 gets a message; other codes do nothing.
				if (code == 414)
				{
					PopupConfirm popupConfirm = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
					popupConfirm.m_txtContents.text = Localization.instance.Get("friend_req_send_already");
					popupConfirm.Init(delegate
					{
					}, delegate
					{
					});
					popupConfirm.HideYesNoBtn();
				}
			}
		}
	}
}
