using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar of the social screen. One instance is reused per scene: InstantiateUI finds an existing
/// one before building a new root.
/// </summary>
public class TopPanelUI : MonoBehaviour
{
	public GameObject m_objParent;

	public Image m_profilePic;

	public Button m_connectFbBtn;

	public Button m_connectGCBtn;

	public Button m_openFriendWndBtn;

	public GameObject m_newFriendAlram;

	public GameObject m_newMailAlram;

	public GameObject mailBtn;

	public GameObject achieveBtn;

	public GameObject m_chapterFlagObj;

	public Text m_chapterText;

	private bool bNowInit;

	public static Camera ui_cam;

	/// <summary>
	/// Creates the root hidden and queries friends and mail on first creation; a panel that already
	/// exists is returned as is, and is refreshed only when shown.
	/// </summary>
	public static TopPanelUI InstantiateUI(bool show = true)
	{
		TopPanelUI topPanelUI = null;
		if (UnityEngine.Object.FindObjectOfType(typeof(TopPanelUI)) == null)
		{
			GameObject gameObject = ShowUI.InstatiateGameObject("UI_Root_Top");
			// Hidden first so that a call with show false leaves a built but invisible panel.
			gameObject.GetComponentInChildren<TopPanelUI>().HideTopPanel();
			topPanelUI = gameObject.GetComponentInChildren<TopPanelUI>();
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

	/// <summary>
	/// Destroys ui_cam before checking for the panel, so ui_cam must already be set when this is
	/// called.
	/// </summary>
	public static void Hide()
	{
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
		// InstantiateUI is used here only to reach the bottom menu and read LastOnIdx, which the
		// settings popup is given after its own Init.
		int lastOnIdx = ShowUI.InstantiateUI<BottomMenuUI>("UI_Root_BottomMenu").LastOnIdx;
		popupSetting.Init();
		popupSetting.SetLastIdx(lastOnIdx);
	}

	public void OpenMatchingGame()
	{
	}

	public void SetActiveMIscButtons(bool active)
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
		SetActiveMIscButtons(true);
		m_newMailAlram.SetActive(false);
		m_newFriendAlram.SetActive(false);
		RefreshFriendMail();
		m_objParent.SetActive(true);
		StartCoroutine(UpdatePanelImage());
	}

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
		if (UnityEngine.Object.FindObjectOfType<LogIn>() != null)
		{
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByFbBtn();
		}
		else
		{
			base.gameObject.AddComponent<LogIn>();
			LogIn logIn2 = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn2.LoginByFbBtn();
		}
	}

	public void OnClickGameCenter()
	{
		if (UnityEngine.Object.FindObjectOfType<LogIn>() != null)
		{
			LogIn logIn = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn.LoginByGameCenterBtn();
		}
		else
		{
			base.gameObject.AddComponent<LogIn>();
			LogIn logIn2 = UnityEngine.Object.FindObjectOfType<LogIn>();
			logIn2.LoginByGameCenterBtn();
		}
	}

	/// <summary>
	/// Turns on the new-friend alarm when any uuid the server returns is not yet in the local
	/// friend list. A uuid that fails to parse is checked as 0.
	/// </summary>
	public void RefreshFriend()
	{
		WebManager.Instance.GAME_REQ_GET_FRIEND_BY_UID(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result)
		{
			Dictionary<string, object> dictionary2 = Json.Deserialize(result) as Dictionary<string, object>;
			if (dictionary2.ContainsKey("result"))
			{
				List<object> list = dictionary2["result"] as List<object>;
				for (int i = 0; i < list.Count; i++)
				{
					Dictionary<string, object> dictionary = list[i] as Dictionary<string, object>;
					// This FriendData is never filled or stored; only the uuid check matters here.
					FriendData friendData = new FriendData();
					ulong result2 = 0uL;
					ulong.TryParse(dictionary["uuid"].ToString(), out result2);
					if (!SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(result2))
					{
						m_newFriendAlram.SetActive(true);
					}
				}
			}
		});
	}

	/// <summary>
	/// Two independent requests. Each callback fetches the same FriendsListUI through
	/// InstantiateUI, so requests and friends land in one window whatever order the replies arrive
	/// in.
	/// </summary>
	public void OnClickFriends()
	{
		WebManager.Instance.GAME_REQ_GET_REQUEST_LIST(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result_request)
		{
			FriendsListUI friendsListUI4 = ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI");
			Dictionary<string, object> dictionary3 = Json.Deserialize(result_request) as Dictionary<string, object>;
			if (dictionary3.ContainsKey("result"))
			{
				List<object> list3 = dictionary3["result"] as List<object>;
				for (int k = 0; k < list3.Count; k++)
				{
					Dictionary<string, object> dictionary4 = list3[k] as Dictionary<string, object>;
					// For a sender who is already a friend, the stored entry is overwritten with
					// the request's name, image and date. Otherwise a fresh entry is used and
					// never added to FriendList.
					FriendData friendData4 = new FriendData();
					ulong result4 = 0uL;
					ulong.TryParse(dictionary4["from_uuid"].ToString(), out result4);
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(result4))
					{
						friendData4 = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(result4);
					}
					friendData4.UId = result4;
					friendData4.SocialName = dictionary4["from_name"].ToString();
					friendData4.ProfileImgName = dictionary4["profile_image"].ToString();
					friendData4.DateLogin = UnityUtil.GetDateTime(dictionary4["createdAt"].ToString());
					friendsListUI4.AddFriendRequestToList(friendData4);
				}
			}
		});
		WebManager.Instance.GAME_REQ_GET_FRIEND_BY_UID(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result)
		{
			FriendsListUI friendsListUI3 = ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI");
			Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
			if (dictionary.ContainsKey("result"))
			{
				List<object> list = dictionary["result"] as List<object>;
				for (int i = 0; i < list.Count; i++)
				{
					Dictionary<string, object> dictionary2 = list[i] as Dictionary<string, object>;
					FriendData friendData = new FriendData();
					ulong result2 = 0uL;
					ulong.TryParse(dictionary2["uuid"].ToString(), out result2);
					// Known uuids update the shared entry in place, and unknown ones are appended
					// to FriendList before their fields are set. The same FriendList object is
					// passed to Init, so the window and PlayerInfo see the same data.
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(result2))
					{
						friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(result2);
					}
					else
					{
						SingletonTemplate<PlayerInfo>.Instance.FriendList.Add(friendData);
					}
					friendData.UId = result2;
					friendData.SocialId = dictionary2["social_id"].ToString();
					friendData.SocialName = dictionary2["social_name"].ToString();
					friendData.Level = Convert.ToInt32(dictionary2["user_level"]);
					friendData.ProfileImgName = dictionary2["profile_image"].ToString();
					// A direct cast: the server must send can_send_heart as a JSON boolean, or an
					// InvalidCastException is thrown.
					friendData.CanSend = (bool)dictionary2["can_send_heart"];
					friendData.DateLogin = UnityUtil.GetDateTime(dictionary2["updated_at"].ToString());
				}
				friendsListUI3.Init(SingletonTemplate<PlayerInfo>.Instance.FriendList);
			}
		});
	}

	public void AfterConnectSocial()
	{
		m_connectFbBtn.gameObject.SetActive(false);
		m_openFriendWndBtn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Any mail at all, read or not, lights the alarm. An empty result leaves the alarm as it was,
	/// so nothing here ever clears it.
	/// </summary>
	public void RefreshMail()
	{
		WebManager.Instance.GAME_REQ_GETMAIL(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string jsonResult)
		{
			Dictionary<string, object> dictionary2 = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (dictionary2.ContainsKey("result"))
			{
				List<object> list = dictionary2["result"] as List<object>;
				if (list.Count > 0)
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
			Dictionary<string, object> dictionary3 = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (dictionary3.ContainsKey("result"))
			{
				List<object> list3 = dictionary3["result"] as List<object>;
				List<PostMessageData> list4 = new List<PostMessageData>();
				for (int i = 0; i < list3.Count; i++)
				{
					Dictionary<string, object> obj = list3[i] as Dictionary<string, object>;
					PostMessageData item = ObjToPostMessageData(obj);
					list4.Add(item);
				}
				PostListUI postListUI = ShowUI.InstantiateUI<PostListUI>("PostListUI");
				// Sorted in place, newest DateSend first; the return value is not needed.
				SortDescending(list4);
				postListUI.Init(list4);
			}
		});
	}

	/// <summary>
	/// Every key read here must be present in the mail object, or the indexer throws
	/// KeyNotFoundException. A from_uuid that fails to parse becomes 0.
	/// </summary>
	public static PostMessageData ObjToPostMessageData(Dictionary<string, object> obj)
	{
		PostMessageData postMessageData = new PostMessageData();
		postMessageData.Post_UId = obj["_id"].ToString();
		ulong result = 0uL;
		ulong.TryParse(obj["from_uuid"].ToString(), out result);
		postMessageData.FromUser = result;
		postMessageData.ProfileName = obj["from_name"].ToString();
		postMessageData.DateSend = UnityUtil.GetDateTime(obj["createdAt"].ToString());
		postMessageData.ProfileImg = obj["profile_image"].ToString();
		postMessageData.PostType = obj["mail_type"].ToString();
		postMessageData.Contents = obj["mail_contents"].ToString();
		return postMessageData;
	}

	private static List<PostMessageData> SortDescending(List<PostMessageData> list)
	{
		list.Sort((PostMessageData a, PostMessageData b) => b.DateSend.CompareTo(a.DateSend));
		return list;
	}

	public void RefreshFriendMail()
	{
		RefreshFriend();
		RefreshMail();
	}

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
