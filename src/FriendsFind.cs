/*
 * Lets the player search for another user by name and send that user a friend request. Init resets
 * the screen and wires the button and the end-of-edit handler. SocialNameInput checks the typed
 * name, queries the server, and stores any match in friendData. SendFriendRequest works only on
 * that stored match, and ParseResult turns the reply into a popup or a refreshed PlayerInfo friend
 * id list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text.RegularExpressions;

public class FriendsFind : ShowUI
{
	[SerializeField] public GameObject m_resultFriend;
	[SerializeField] public Button m_addFriendBtn;
	[SerializeField] UIFriendItem m_resultFriendData;
	/// <summary>
	/// Matches any character that is not a Hangul syllable, an ASCII letter or a digit, so a space
	/// or punctuation makes the name invalid.
	/// </summary>
	private static readonly Regex InvalidNameChars = new Regex("[^가-힣A-Za-z0-9]");
	public InputField nameInput;
	FriendData friendData;


	public override void Init()
	{
		nameInput.text = string.Empty;
		m_resultFriend.SetActive(false);
		// Clearing listeners before adding one keeps repeated Init calls from stacking duplicate
		// handlers.
		m_addFriendBtn.onClick.RemoveAllListeners();
		m_addFriendBtn.onClick.AddListener(SendFriendRequest);

		nameInput.onEndEdit.RemoveAllListeners();
		nameInput.onEndEdit.AddListener(delegate { SocialNameInput(nameInput); });
	}

	void SocialNameInput(InputField input) {
		// Searching for the player's own name does nothing: no popup and no request.
		if (input.text == PlayerInfo.Instance.GetProfileName) {
			return;
		}

		// Valid names are 5 to 10 characters from the allowed set; for example, "Ab1" (3
		// characters) or "Ab 12" (has a space) shows the error popup.
		if ((input.text.Length > 10) || (input.text.Length < 5) || InvalidNameChars.IsMatch(input.text)) {
			PopupConfirm msg = InstantiateUI<PopupConfirm>("PopupConfirm");
			msg.m_txtContents.text = Localization.instance.Get("setting_name_error");
			msg.Init(() => { },() => { });
			msg.HideYesNoBtn();
		}
		else {
			input.text = input.text.Replace(" ", string.Empty);
			WebManager.Instance.GAME_REQ_GET_FRIEND_BY_NAME (input.text, (result)=>{
				Dictionary<string, object> jsonIn = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
				if (jsonIn.ContainsKey("result")) {
					//친구 결과
					var result_dict = jsonIn["result"] as Dictionary<string, object>;
					if (result_dict != null && result_dict.ContainsKey ("uuid")) {
						friendData = new FriendData ();
						UInt64 uid = 0;
						// If the uuid does not parse, uid stays 0 and that value is stored.
						UInt64.TryParse (result_dict ["uuid"].ToString (), out uid);
						friendData.UId = uid;
						friendData.SocialId = result_dict ["social_id"].ToString ();
						friendData.SocialName = result_dict ["social_name"].ToString ();
						// Convert.ToInt32 accepts whatever boxed numeric type the JSON parser
						// returned, such as long or double.
						friendData.Level = Convert.ToInt32 (result_dict ["user_level"]);
						friendData.ProfileImgName = result_dict ["profile_image"].ToString ();
						friendData.CanSend = (bool)result_dict ["can_send_heart"];
						friendData.DateLogin = UnityUtil.GetDateTime (result_dict ["updated_at"].ToString ());

						m_resultFriend.SetActive (true);
						m_resultFriendData.SetUI (friendData, null);
					}

					// A result object without a uuid means no user matched, so a "not found" popup
					// is shown.
					if (result_dict != null && !result_dict.ContainsKey ("uuid")) {
						PopupConfirm msg = InstantiateUI<PopupConfirm>("PopupConfirm");
						msg.m_txtContents.text = Localization.instance.Get("not_exisit_user");
						msg.Init(() => { },() => { });
						msg.HideYesNoBtn();
					}
				}
			});
		}
	}

	void SendFriendRequest() {
		// Nothing is sent until a successful search has stored friendData.
		if(friendData != null) {
			string rankProfileName = string.IsNullOrEmpty(PlayerInfo.Instance.GetProfileName) ? "-" : PlayerInfo.Instance.GetProfileName;
			WebManager.Instance.GAME_REQ_SEND_FRIEND_REQUEST (PlayerInfo.Instance.GetUuid, friendData.UId, rankProfileName,(result)=>{
				ParseResult(result);
			});
		}
	}

	public void ParseResult(string result) {
		Dictionary<string, object> jsonIn = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
		if (jsonIn.ContainsKey("result")) {
			var result_dict = jsonIn["result"] as Dictionary<string, object>;
			// A "code" key marks an error reply; otherwise the keys that are present decide which
			// success case applies.
			if (!result_dict.ContainsKey ("code")) {
				// A reply with both from_uuid and to_uuid means the request was recorded: the
				// popup names the searched user and the result row is hidden.
				if (result_dict.ContainsKey ("from_uuid") && result_dict.ContainsKey ("to_uuid")) {//친구요청보내셨습니다.
					if (friendData != null) {
						PopupConfirm msg = InstantiateUI<PopupConfirm>("PopupConfirm");
						msg.m_txtContents.text = string.Format(Localization.instance.Get("send_friend_request"), friendData.SocialName);
						msg.HideYesNoBtn();
						m_resultFriend.SetActive (false);
					}
				}
				// A reply with uuid and friends replaces the whole local friend id list with the
				// returned ids, with unparsable entries becoming 0, then opens the result popup
				// for the searched user.
				if (result_dict.ContainsKey ("uuid") && result_dict.ContainsKey ("friends")) {
					List<object> friends = result_dict ["friends"] as List<object>;
					PlayerInfo.Instance.FriendUidList.Clear ();
					foreach (var friend in friends) {
						UInt64 uid = 0;
						UInt64.TryParse (friend.ToString (), out uid);
						PlayerInfo.Instance.FriendUidList.Add(uid);
					}

					FriendResultUI resultUI = InstantiateUI<FriendResultUI>("FriendResultUI");
					resultUI.SetUser (friendData.UId);
				}

			} else if (result_dict.ContainsKey ("code")) {
				int code = Convert.ToInt32(result_dict ["code"]);
				// Any other error code falls through with no popup.
				if (code == 414) {//친구요청을 이미 보낸경우
					PopupConfirm msg = InstantiateUI<PopupConfirm>("PopupConfirm");
					msg.m_txtContents.text = Localization.instance.Get("friend_req_send_already");
					msg.Init(() => { },() => { });
					msg.HideYesNoBtn();
				}
			}
		}
	}
		
	public override void Show()
	{
		m_rootObj.SetActive(true);
	}

	/// <summary>
	/// Hide destroys the object, so each new search needs a new instance.
	/// </summary>
	public override void Hide()
	{
		Destroy(gameObject);
	}
}
