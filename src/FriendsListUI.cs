/*
 * Friends list screen built from a template row. Init clones m_scrollItem under m_scrollItemParent
 * once per FriendData, hands each clone to UIFriendItem, then redoes the layout and shows the
 * no-friends text for an empty list. AddFriendToList and AddFriendRequestToList append single rows
 * later; the second switches the row into request-accept mode. Show locks through LockObject and
 * Hide unlocks, so the two must be paired.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendsListUI : ShowUI
{
	protected FriendData selectedItem;
	protected List<FriendData> listForSort = new List<FriendData>();

	[SerializeField] public GameObject m_scrollItemParent;
    [SerializeField] public GameObject m_scrollItem;
    [SerializeField] public Text txt_no_friends;
	[SerializeField] public GameObject m_inviteBtn;
	[SerializeField] public GameObject m_findBtn;

	public virtual void Init(List<FriendData> list) {
		// Guests get no invite button.
		m_inviteBtn.gameObject.SetActive (!PlayerInfo.Instance.bGuest);

		m_scrollItem.SetActive(false);
		txt_no_friends.gameObject.SetActive (false);
		// Keeps a reference to the caller's list, not a copy.
		listForSort = list;
		m_rootObj.SetActive(true);
		for (int i = 0; i < listForSort.Count; ++i) {
			if (m_scrollItem != null) {
				// The template is made active while it is cloned, and turned off after the loop so
				// the template itself never appears as a row.
				m_scrollItem.SetActive(true);
				GameObject obj = UnityUtil.Attach(m_scrollItemParent, m_scrollItem);
				obj.gameObject.SetActive(true);

				if (obj.GetComponent<UIFriendItem>() != null) {
					obj.GetComponent<UIFriendItem>().SetUI(listForSort[i], delegate() { });
				}
			}
		}
		m_scrollItem.SetActive(false);

		// Makes this object's ContentSizeFitters recompute their vertical size now that the rows
		// exist.
		ContentSizeFitter[] contents = GetComponents<ContentSizeFitter> ();
		foreach (ContentSizeFitter c in contents) {
			c.SetLayoutVertical();
		}

		if(list.Count == 0) {
			txt_no_friends.gameObject.SetActive (true);
		}

		TopPanelUI.InstantiateUI (false).CheckFriend();
	}

	public void AddFriendToList(FriendData data) {
		
			m_rootObj.SetActive(true);
			GameObject obj = UnityUtil.Attach(m_scrollItemParent, m_scrollItem);
			obj.gameObject.SetActive(true);

			if (obj.GetComponent<UIFriendItem>() != null) {
				obj.GetComponent<UIFriendItem>().SetUI(data, delegate() { });
			}
	}

	public void AddFriendRequestToList(FriendData data) {

		// Unlike AddFriendToList, this does not activate the root object first.
		GameObject obj = UnityUtil.Attach(m_scrollItemParent,m_scrollItem);
		obj.gameObject.SetActive(true);

		if (obj.GetComponent<UIFriendItem>() != null) {
			obj.GetComponent<UIFriendItem>().SetUI(data, null);
			// Request-accept mode is set only when the row has an accept button.
			if (obj.GetComponent<UIFriendItem> ().m_requestAcceptBtn != null) {
				obj.GetComponent<UIFriendItem> ().SetRequestAccept ();
			}
		}
	}

	public override void Show()
	{
		m_rootObj.SetActive(true);

		LockObject.instance.LockGameObject();
	}

	public override void Hide()
	{
		// Unity's Destroy takes effect at the end of the frame, so the unlock below still runs.
		Destroy(gameObject);

		LockObject.instance.UnlockGameObject();
	}


	public void InviteFBFriends() {
		if(FB.IsInitialized && FB.IsLoggedIn) {
		// The Graph request for invitable friends runs alongside the app request dialog, and its
		// raw reply goes to HandleInvitableList.
		FB.API("/me/invitable_friends", HttpMethod.GET, delegate(IGraphResult result) { HandleInvitableList(result.RawResult); });
		FB.AppRequest(
			"Come Play with me!",         
			null,              
			null,                  
			null,           
			null,          
			null,           
			null,                 
			delegate(IAppRequestResult result) {
				
			}
		);
		}
	}

	public void FindFriends() {
		InstantiateUI<FriendsFind>("FindFriendUI");
	}

	/// <summary>
	/// Joins the returned ids with commas; for example, ids a, b and c give "a,b,c". An empty or
	/// missing data list opens nothing. Otherwise it opens InvitableFriendsListUI.
	/// </summary>
	void HandleInvitableList(string result) {
		string id_lists = string.Empty;
		if (!string.IsNullOrEmpty (result)) {
			Dictionary<string, object> jsonIn = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			List<object> data = new List<object>();
			if (jsonIn.ContainsKey("data") ){
				data = (List<object>)jsonIn["data"];
				int cnt = data.Count;
				if (cnt == 0) {
					return;
				}
				for (int i = 0; i < cnt; ++i) {
					Dictionary<string, object> info = data [i] as Dictionary<string,object>;
					id_lists += info ["id"].ToString ();
					if (i < cnt - 1) {
						id_lists += ","; //콤마마
					}
				}

				InstantiateUI<InvitableFriendsListUI> ("InvitableFriendsListUI");
			}
		}
	}
}
