/*
 * Drives the game's top bar: one panel is found or created through ShowUI, then shown or hidden,
 * and its buttons open the shop, settings, login, friend and mail windows. Friend and mail state
 * come from WebManager requests whose JSON replies are parsed with MiniJSON inside callbacks. Only
 * those replies switch the alarm badges on, and only ShowTopPanel, CheckMail and CheckFriend
 * switch them off. The friends window merges the server list into PlayerInfo.FriendList before
 * showing it. The mail window converts each reply entry with ObjToPostMessageData, which
 * UIFriendItem also uses, and the profile picture comes from FacebookUtil, either at once or
 * through its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class TopPanelUI : MonoBehaviour
{
	/// <summary>
	/// Root that ShowTopPanel and HideTopPanel switch on and off; the badges and buttons under it
	/// keep their own active state while it is hidden.
	/// </summary>
	public GameObject m_objParent;

	public Image m_profilePic;

	public Button m_connectFbBtn;

	public Button m_connectGCBtn;

	public Button m_openFriendWndBtn;

	/// <summary>
	/// Turned on by RefreshFriend when the server lists a uid that PlayerInfo does not count as a
	/// friend; cleared by CheckFriend and by ShowTopPanel.
	/// </summary>
	public GameObject m_newFriendAlram;

	/// <summary>
	/// Turned on by RefreshMail when the server returns any mail; cleared by CheckMail and by
	/// ShowTopPanel.
	/// </summary>
	public GameObject m_newMailAlram;

	public GameObject mailBtn;

	public GameObject achieveBtn;

	public GameObject m_chapterFlagObj;

	public Text m_chapterText;

	private bool bNowInit;

	/// <summary>
	/// Shared by every instance; the static Hide destroys its GameObject.
	/// </summary>
	public static Camera ui_cam;

	/// <summary>
	/// Creates the root hidden and queries friends and mail on first creation; a panel that already
	/// exists is returned as is, and is refreshed only when shown.
	/// </summary>
	public static TopPanelUI InstantiateUI(bool show = true)
	{
		TopPanelUI topPanelUI = null;
		// Any TopPanelUI already in the scene is reused, so a new root is built only when the
		// scene search finds none.
		if (UnityEngine.Object.FindObjectOfType(typeof(TopPanelUI)) == null)
		{
			GameObject root = ShowUI.InstantiateGameObject("UI_Root_Top");
			root.GetComponentInChildren<TopPanelUI>().HideTopPanel();
			topPanelUI = root.GetComponentInChildren<TopPanelUI>();
			// A panel shown below asks in ShowTopPanel.
			if (!show)
				topPanelUI.RefreshFriendMail();
		}
		else
		{
			topPanelUI = (TopPanelUI)UnityEngine.Object.FindObjectOfType(typeof(TopPanelUI));
		}
		if (show)
		{
			topPanelUI.ShowTopPanel();
		}
		return topPanelUI;
	}

	public static void Hide()
	{
		// The camera is destroyed before the panel lookup, so it goes even when no TopPanelUI
		// exists; the panel itself is only hidden, so a later InstantiateUI finds it again.
		UnityEngine.Object.Destroy(ui_cam.gameObject);
		if (UnityEngine.Object.FindObjectOfType(typeof(TopPanelUI)) == null)
		{
			return;
		}
		((TopPanelUI)UnityEngine.Object.FindObjectOfType(typeof(TopPanelUI))).HideTopPanel();
	}

	public void OpenCash()
	{
		InAppCash inAppCash = ShowUI.InstantiateUI<InAppCash>("InAppCashUI");
		inAppCash.Init(RewardType.CASH);
	}

	public void OpenGold()
	{
		InAppGold inAppGold = ShowUI.InstantiateUI<InAppGold>("InAppGoldUI");
		inAppGold.Init(RewardType.GOLD);
	}

	public void OpenEnergy()
	{
		InAppEnergy inAppEnergy = ShowUI.InstantiateUI<InAppEnergy>("InAppEnergyUI");
		inAppEnergy.Init(RewardType.ENERGY);
	}

	public void OpenSetting()
	{
		PopupSetting popupSetting = ShowUI.InstantiateUI<PopupSetting>("PopupSetting");
		// BottomMenuUI is fetched through ShowUI only to read its LastOnIdx, which is handed to
		// the settings popup after the popup's Init.
		int lastOnIdx = ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu").LastOnIdx;
		popupSetting.Init();
		popupSetting.SetLastIdx(lastOnIdx);
	}

	public void OpenMatchingGame()
	{
	}

	/// <summary>
	/// SetActiveMiscButtons, BtnParentActive and TransitionActive switch the same three objects:
	/// the friend-window button, the mail button and the chapter flag.
	/// </summary>
	public void SetActiveMiscButtons(bool active)
	{
		m_openFriendWndBtn.gameObject.SetActive(active);
		mailBtn.SetActive(active);
		m_chapterFlagObj.SetActive(active);
	}

	/// <summary>
	/// Both alarm flags are cleared on show and asked again; they come back when RefreshFriend or
	/// RefreshMail answers.
	/// </summary>
	public void ShowTopPanel()
	{
		SetActiveMiscButtons(true);
		m_newMailAlram.SetActive(false);
		m_newFriendAlram.SetActive(false);
		RefreshFriendMail();
		m_objParent.SetActive(true);
		StartCoroutine(UpdatePanelImage());
	}

	/// <summary>
	/// A null sprite leaves the current picture in place.
	/// </summary>
	public void UpdatePanelImageDirty(Sprite sprite)
	{
		if (sprite != null)
		{
			m_profilePic.sprite = sprite;
		}
	}

	/// <summary>
	/// bNowInit is set and cleared within the same frame, before the first yield, so it only stops
	/// re-entry during that synchronous block. A sprite FacebookUtil already holds is assigned at
	/// once; otherwise it is assigned later, from the callback.
	/// </summary>
	public IEnumerator UpdatePanelImage()
	{
		if (bNowInit)
		{
			yield break;
		}
		// When PlayerInfo has no profile image name nothing changes, and the picture object is not
		// switched on.
		if (!string.IsNullOrEmpty(SingletonTemplate<PlayerInfo>.Instance.GetProfileImg))
		{
			bNowInit = true;
			m_profilePic.gameObject.SetActive(true);
			if (MonoSingleton<FacebookUtil>.instance.GetProfileSprite() == null)
			{
				MonoSingleton<FacebookUtil>.instance.StartGetProfileImg(delegate
				{
					if (MonoSingleton<FacebookUtil>.instance.GetProfileSprite() != null)
					{
						m_profilePic.sprite = MonoSingleton<FacebookUtil>.instance.GetProfileSprite();
					}
				});
			}
			else
			{
				m_profilePic.sprite = MonoSingleton<FacebookUtil>.instance.GetProfileSprite();
			}
			bNowInit = false;
		}
		yield return null;
	}

	public void HideTopPanel()
	{
		m_objParent.SetActive(false);
	}

	public void BtnParentActive(bool active)
	{
		m_chapterFlagObj.SetActive(active);
		m_openFriendWndBtn.gameObject.SetActive(active);
		mailBtn.SetActive(active);
	}

	public void OnClickFB()
	{
		// A LogIn anywhere in the scene is reused; otherwise one is added to this panel's
		// GameObject and then found again by the same scene search.
		if (UnityEngine.Object.FindObjectOfType<LogIn>() != null)
		{
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByFbBtn();
		}
		else
		{
			base.gameObject.AddComponent<LogIn>();
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByFbBtn();
		}
	}

	public void OnClickGameCenter()
	{
		// Same lookup as OnClickFB, but starts the Game Center login instead.
		if (UnityEngine.Object.FindObjectOfType<LogIn>() != null)
		{
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByGameCenterBtn();
		}
		else
		{
			base.gameObject.AddComponent<LogIn>();
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByGameCenterBtn();
		}
	}

	public void RefreshFriend()
	{
		// Can only turn the friend badge on: a single entry whose uuid is unknown locally is
		// enough. A uuid that does not parse stays 0 and is checked as uid 0. The "result" value
		// is read as a list of objects, each holding a "uuid".
		WebManager.Instance.GAME_REQ_GET_FRIEND_BY_UID(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result)
		{
			Dictionary<string, object> root = Json.Deserialize(result) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> friends = root["result"] as List<object>;
				for (int i = 0; i < friends.Count; i++)
				{
					Dictionary<string, object> friendObj = friends[i] as Dictionary<string, object>;
					ulong uid = 0uL;
					ulong.TryParse(friendObj["uuid"].ToString(), out uid);
					if (!SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
					{
						m_newFriendAlram.SetActive(true);
					}
				}
			}
		});
	}

	public void OnClickFriends()
	{
		// Two independent requests go out, and each callback fetches FriendsListUI through ShowUI
		// and fills its own part, so friend requests and the friend list can be filled in either
		// order.
		WebManager.Instance.GAME_REQ_GET_REQUEST_LIST(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result_request)
		{
			FriendsListUI friendsListUI = ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI");
			Dictionary<string, object> root = Json.Deserialize(result_request) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> requests = root["result"] as List<object>;
				for (int i = 0; i < requests.Count; i++)
				{
					Dictionary<string, object> request = requests[i] as Dictionary<string, object>;
					FriendData friendData = new FriendData();
					ulong uid = 0uL;
					ulong.TryParse(request["from_uuid"].ToString(), out uid);
					// A request from someone who is already a friend starts from that friend's
					// stored FriendData, then takes the request's name, picture and creation time.
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
					{
						friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(uid);
					}
					friendData.UId = uid;
					friendData.SocialName = request["from_name"].ToString();
					friendData.ProfileImgName = request["profile_image"].ToString();
					friendData.DateLogin = UnityUtil.GetDateTime(request["createdAt"].ToString());
					friendsListUI.AddFriendRequestToList(friendData);
				}
			}
		});
		WebManager.Instance.GAME_REQ_GET_FRIEND_BY_UID(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result)
		{
			FriendsListUI friendsListUI = ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI");
			Dictionary<string, object> root = Json.Deserialize(result) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> friends = root["result"] as List<object>;
				for (int i = 0; i < friends.Count; i++)
				{
					Dictionary<string, object> friendObj = friends[i] as Dictionary<string, object>;
					FriendData friendData = new FriendData();
					ulong uid = 0uL;
					ulong.TryParse(friendObj["uuid"].ToString(), out uid);
					// Known uids update their stored entry, and unknown ones get a new FriendData
					// appended to PlayerInfo.FriendList before its fields are filled. Local
					// friends missing from the reply stay in the list, so Init receives the whole
					// merged list.
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
					{
						friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(uid);
					}
					else
					{
						SingletonTemplate<PlayerInfo>.Instance.FriendList.Add(friendData);
					}
					friendData.UId = uid;
					friendData.SocialId = friendObj["social_id"].ToString();
					friendData.SocialName = friendObj["social_name"].ToString();
					friendData.Level = Convert.ToInt32(friendObj["user_level"]);
					friendData.ProfileImgName = friendObj["profile_image"].ToString();
					// can_send_heart must arrive as a JSON boolean, since the cast throws for any
					// other type.
					friendData.CanSend = (bool)friendObj["can_send_heart"];
					friendData.DateLogin = UnityUtil.GetDateTime(friendObj["updated_at"].ToString());
				}
				friendsListUI.Init(SingletonTemplate<PlayerInfo>.Instance.FriendList);
			}
		});
	}

	public void AfterConnectSocial()
	{
		// After a social login the connect button is hidden and the friend-window button is shown.
		m_connectFbBtn.gameObject.SetActive(false);
		m_openFriendWndBtn.gameObject.SetActive(true);
	}

	public void RefreshMail()
	{
		WebManager.Instance.GAME_REQ_GETMAIL(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string jsonResult)
		{
			Dictionary<string, object> root = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> mails = root["result"] as List<object>;
				// Any mail in the reply turns the badge on; an empty list leaves the badge as it
				// was.
				if (mails.Count > 0)
				{
					m_newMailAlram.SetActive(true);
				}
			}
		});
	}

	public void OnClickMail()
	{
		WebManager.Instance.GAME_REQ_GETMAIL(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string jsonResult)
		{
			Dictionary<string, object> root = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (root.ContainsKey("result"))
			{
				List<object> mailObjs = root["result"] as List<object>;
				List<PostMessageData> mails = new List<PostMessageData>();
				for (int i = 0; i < mailObjs.Count; i++)
				{
					Dictionary<string, object> mailObj = mailObjs[i] as Dictionary<string, object>;
					PostMessageData mail = ObjToPostMessageData(mailObj);
					mails.Add(mail);
				}
				PostListUI postListUI = ShowUI.InstantiateUI<PostListUI>("PostListUI");
				// Sorts in place and the returned list is ignored, so the same list object reaches
				// PostListUI newest first.
				SortDescending(mails);
				postListUI.Init(mails);
			}
		});
	}

	/// <summary>
	/// Every listed key must be present, because the dictionary indexer throws on a missing one; a
	/// from_uuid that does not parse as ulong becomes 0.
	/// </summary>
	public static PostMessageData ObjToPostMessageData(Dictionary<string, object> obj)
	{
		PostMessageData postMessageData = new PostMessageData();
		postMessageData.Post_UId = obj["_id"].ToString();
		ulong uid = 0uL;
		ulong.TryParse(obj["from_uuid"].ToString(), out uid);
		postMessageData.FromUser = uid;
		postMessageData.ProfileName = obj["from_name"].ToString();
		postMessageData.DateSend = UnityUtil.GetDateTime(obj["createdAt"].ToString());
		postMessageData.ProfileImg = obj["profile_image"].ToString();
		postMessageData.PostType = obj["mail_type"].ToString();
		postMessageData.Contents = obj["mail_contents"].ToString();
		return postMessageData;
	}

	private static List<PostMessageData> SortDescending(List<PostMessageData> list)
	{
		// Comparing b to a reverses the usual order, so a mail sent at 10:00 comes before one sent
		// at 09:00; the list passed in is changed and also returned.
		list.Sort((PostMessageData a, PostMessageData b) => b.DateSend.CompareTo(a.DateSend));
		return list;
	}

	/// <summary>
	/// Sends both requests without waiting, and each badge updates whenever its own reply arrives.
	/// </summary>
	public void RefreshFriendMail()
	{
		RefreshFriend();
		RefreshMail();
	}

	/// <summary>
	/// Clears only the badge; the mail on the server is not touched.
	/// </summary>
	public void CheckMail()
	{
		m_newMailAlram.SetActive(false);
	}

	public void CheckFriend()
	{
		m_newFriendAlram.SetActive(false);
	}

	public void TransitionActive(bool active)
	{
		m_chapterFlagObj.SetActive(active);
		m_openFriendWndBtn.gameObject.SetActive(active);
		mailBtn.SetActive(active);
	}
}
