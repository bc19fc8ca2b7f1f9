/*
 * Drives the player's login against a web game server. Once the server check passes, it either
 * creates an account for a device with no local data or logs in the saved uuid; for accounts
 * linked to Facebook or Game Center, it then checks that the device is still signed in to that
 * same social account. Server replies are JSON strings parsed with MiniJSON, and a "result" key
 * marks success; each path ends in GoToNextScene, RetryLogin (a delayed restart of Login) or a
 * warning UI. The loginType field chooses between two flows: the entry-scene flow fetches scores,
 * blocks, friends and tiles before loading InGame from an asset bundle, while the popup flow only
 * links a social account to the current uuid. temp_social_id and temp_social_name carry the social
 * identity from the social login callback to the later account-creation and link requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AssetBundles;
using Facebook.Unity;
using Firebase.Messaging;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;

public class LogIn : MonoSingleton<LogIn>
{
	private int guid;

	/// <summary>
	/// Social id captured by the latest Facebook or Game Center login. It is read back when a newly
	/// created account is linked, and by LoginSocialData, which does nothing while it is empty.
	/// </summary>
	private string temp_social_id = string.Empty;

	private string temp_social_name = string.Empty;

	private bool connectedServer;

	/// <summary>
	/// Selects the flow. LOGIN_BY_ENTER_SCENE runs the full login and data download; LOGIN_BY_POPUP
	/// only links a social account from inside the game. The button handlers set popup mode and
	/// GoToLoginScene sets enter-scene mode.
	/// </summary>
	public LOGIN_UI loginType;

	/// <summary>
	/// Static, so the friend list from the last friends query is shared and survives scene loads.
	/// LogOut clears it, and the friends handlers replace it with a new list.
	/// </summary>
	public static List<FriendData> friendDataList = new List<FriendData>();

	private void Start()
	{
		// Login starts only after the server check succeeds; the failure callback does nothing
		// here.
		WebManager.Instance.GAME_REQ_CHECK_SERVER(delegate
		{
			InitPlugin();
			// In popup mode nothing starts here; login is begun from a button instead.
			if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
			{
				Login();
			}
		}, delegate
		{
		});
	}

	public void InitPlugin()
	{
		// Handlers are attached before any login so an early token still reaches OnTokenReceived.
		// Calling InitPlugin again adds each handler a second time.
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	public void Login()
	{
		// No saved data means a first launch: a fresh account is created from a device-unique id,
		// and AfterCreateUserSuccess continues from there.
		if (!SingletonTemplate<PlayerInfo>.Instance.HasLocalData())
		{
			int uniqueGID = UnityUtil.GetUniqueGID();
			REQ_CreateUser(uniqueGID);
		}
		else
		{
			SingletonTemplate<PlayerInfo>.Instance.LoadLocal();
			// A saved player logs in by uuid. The user record in "result" is stored before the
			// reply is classified, and the guest and social checks below read the same JSON.
			REQ_LoginGameServer(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string Result)
			{
				Dictionary<string, object> dictionary = Json.Deserialize(Result) as Dictionary<string, object>;
				if (dictionary.ContainsKey("result"))
				{
					Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
					SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				}
				// Guests skip the social check; linked accounts must show the device is still
				// signed in to the same social account.
				if (IsGuest(Result))
				{
					GoToNextScene();
				}
				else
				{
					SOCIAL_TYPE socialType = GetSocialType(Result);
					if (socialType == SOCIAL_TYPE.FACEBOOK)
					{
						// FB.Init is asynchronous, so OnInitComplete runs either from its callback
						// or at once when the SDK is already initialized.
						if (!FB.IsInitialized)
						{
							FB.Init(delegate
							{
								OnInitComplete();
							}, delegate(bool v)
							{
								OnHideUnity(v);
							});
						}
						else
						{
							OnInitComplete();
						}
					}
					else if (socialType == SOCIAL_TYPE.GAMECENTER)
					{
						// An unauthenticated Game Center user gets a time-limited authentication
						// attempt; a signed-in user is compared with the saved social id at once.
						if (!Social.localUser.authenticated)
						{
							StartCoroutine(StartCheckDeviceSocial());
						}
						else
						{
							LoginByGameCenter();
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// Waits a bounded time for Game Center authentication, and the authenticatedCheck flag allows
	/// exactly one outcome: success links via LoginByGameCenter, failure schedules RetryLogin,
	/// timeout continues as the saved account.
	/// </summary>
	private IEnumerator StartCheckDeviceSocial()
	{
		float time = 0f;
		bool authenticatedCheck = false;
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (!authenticatedCheck)
			{
				if (success)
				{
					LoginByGameCenter();
				}
				else
				{
					RetryLogin();
				}
				authenticatedCheck = true;
			}
		});
		// Time is summed from frame deltas, so the limit is about 5 seconds of game time; at 60
		// fps that is roughly 300 frames before the timeout branch runs.
		while (time < 5f && !authenticatedCheck)
		{
			time += Time.deltaTime;
			yield return null;
		}
		// On timeout the flag is set too, so an authentication callback arriving later takes no
		// action.
		if (!authenticatedCheck)
		{
			GoToNextScene();
			authenticatedCheck = true;
		}
		yield return null;
	}

	/// <summary>
	/// Reports failure as the absence of a "result" key, whether or not "error" is present.
	/// error_code stays 0 unless an "error" object has a "code", which MiniJSON yields as a long
	/// and is narrowed to int. Example: {"error":{"code":412}} returns true with 412; {"result":{}}
	/// returns false with 0.
	/// </summary>
	private bool HasError(string json, out int error_code)
	{
		error_code = 0;
		Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
		if (dictionary.ContainsKey("error"))
		{
			Dictionary<string, object> error = dictionary["error"] as Dictionary<string, object>;
			if (error.ContainsKey("code"))
			{
				error_code = (int)(long)error["code"];
			}
		}
		return !dictionary.ContainsKey("result");
	}

	/// <summary>
	/// True only when "result" is a non-empty object whose "is_guest" is a JSON true; a missing key
	/// or an empty result counts as not a guest.
	/// </summary>
	public static bool IsGuest(string json)
	{
		bool result = false;
		Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
		if (dictionary.ContainsKey("result"))
		{
			Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
			if (userJsonData != null && userJsonData.Count > 0 && userJsonData.ContainsKey("is_guest"))
			{
				result = (bool)userJsonData["is_guest"];
			}
		}
		return result;
	}

	/// <summary>
	/// Maps the "social_type" string to SOCIAL_TYPE by member name, so the server must send an
	/// exact enum name; Enum.Parse throws on any other string. Without the key the result is NONE.
	/// </summary>
	public static SOCIAL_TYPE GetSocialType(string json)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
		if (dictionary.ContainsKey("result"))
		{
			Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
			if (userJsonData != null && userJsonData.Count > 0 && userJsonData.ContainsKey("social_type"))
			{
				return (SOCIAL_TYPE)Enum.Parse(typeof(SOCIAL_TYPE), (string)userJsonData["social_type"]);
			}
		}
		return SOCIAL_TYPE.NONE;
	}

	/// <summary>
	/// Reads "user_id" from the top level of the JSON, matching the raw Facebook login result
	/// passed in by HandleResult; returns an empty string when the key is absent.
	/// </summary>
	public static string GetUserId(string json)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
		if (dictionary.ContainsKey("user_id"))
		{
			return dictionary["user_id"].ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Same top-level lookup for "user_name".
	/// </summary>
	private string GetUserName(string json)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(json) as Dictionary<string, object>;
		if (dictionary.ContainsKey("user_name"))
		{
			return dictionary["user_name"].ToString();
		}
		return string.Empty;
	}

	private void REQ_GuestCheck(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
	{
		WebManager.Instance.GAME_REQ_GUESTCHECK(uuid, callback);
	}

	private void REQ_LoginGameServer(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
	{
		WebManager.Instance.GAME_REQ_LOGINUSER(uuid, callback);
	}

	/// <summary>
	/// Creates an account under the given device id; AfterCreateUserSuccess handles the reply.
	/// </summary>
	private void REQ_CreateUser(int guid)
	{
		WebManager.Instance.GAME_REQ_CREATEUSER(guid, AfterCreateUserSuccess);
	}

	/// <summary>
	/// Links a social identity to the account with the given uuid. connectForce is passed to the
	/// server unchanged, and the reply goes to AfterConnectSocialSuccess, which the Game Center
	/// link shares.
	/// </summary>
	private void REQ_ConnectFB(ulong uuid, string socialId, string socialName, bool connectForce = false)
	{
		WebManager.Instance.GAME_REQ_CONNECTSOCIAL(uuid, SOCIAL_TYPE.FACEBOOK.ToString(), socialId, socialName, connectForce, AfterConnectSocialSuccess);
	}

	private void REQ_ConnectGameCenter(ulong uuid, string socialId, string socialName, bool connectForce = false)
	{
		WebManager.Instance.GAME_REQ_CONNECTSOCIAL(uuid, SOCIAL_TYPE.GAMECENTER.ToString(), socialId, socialName, connectForce, AfterConnectSocialSuccess);
	}

	/// <summary>
	/// Runs when a Facebook login finds no server account. Local data is wiped first, then a new
	/// account is created; its callback links it to the id and name held in temp_social_id and
	/// temp_social_name.
	/// </summary>
	private void REQ_CreateUserAndConnectSocialFB()
	{
		LogOut();
		int uniqueGID = UnityUtil.GetUniqueGID();
		WebManager.Instance.GAME_REQ_CREATEUSER(uniqueGID, AfterCreateUserSuccessConnectSocialFB);
	}

	private void REQ_CreateUserAndConnectSocialGC()
	{
		LogOut();
		int uniqueGID = UnityUtil.GetUniqueGID();
		WebManager.Instance.GAME_REQ_CREATEUSER(uniqueGID, AfterCreateUserSuccessConnectSocialGC);
	}

	/// <summary>
	/// A reply without "result" schedules a retry; only a result carrying "uuid" is stored and
	/// leads to the next scene.
	/// </summary>
	public void AfterCreateUserSuccess(string result)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
		int error_code = 0;
		if (HasError(result, out error_code))
		{
			RetryLogin();
		}
		else if (dictionary.ContainsKey("result"))
		{
			Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
			if (userJsonData != null && userJsonData.ContainsKey("uuid"))
			{
				SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				GoToNextScene();
			}
		}
	}

	/// <summary>
	/// Same checks as AfterCreateUserSuccess, but the newly stored uuid is then linked to Facebook,
	/// so the link reply decides what happens next.
	/// </summary>
	public void AfterCreateUserSuccessConnectSocialFB(string result)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
		int error_code = 0;
		if (HasError(result, out error_code))
		{
			RetryLogin();
		}
		else if (dictionary.ContainsKey("result"))
		{
			Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
			if (userJsonData != null && userJsonData.ContainsKey("uuid"))
			{
				SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				REQ_ConnectFB(SingletonTemplate<PlayerInfo>.Instance.GetUuid, temp_social_id, temp_social_name);
			}
		}
	}

	/// <summary>
	/// Game Center counterpart of AfterCreateUserSuccessConnectSocialFB, linking the new uuid
	/// through REQ_ConnectGameCenter.
	/// </summary>
	public void AfterCreateUserSuccessConnectSocialGC(string result)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
		int error_code = 0;
		if (HasError(result, out error_code))
		{
			RetryLogin();
		}
		else if (dictionary.ContainsKey("result"))
		{
			Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
			if (userJsonData != null && userJsonData.ContainsKey("uuid"))
			{
				SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				REQ_ConnectGameCenter(SingletonTemplate<PlayerInfo>.Instance.GetUuid, temp_social_id, temp_social_name);
			}
		}
	}

	/// <summary>
	/// Shared reply handler for every social link request. A reply without "result" is dropped with
	/// no retry or message.
	/// </summary>
	public void AfterConnectSocialSuccess(string result)
	{
		Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
		if (!dictionary.ContainsKey("result"))
		{
			return;
		}
		Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
		// An "err_code" of 411 inside the result shows LoginWarningUI and keeps the stored user
		// data. Other codes fall through and are stored like a success.
		if (userJsonData.ContainsKey("err_code"))
		{
			int errCode = Convert.ToInt32(userJsonData["err_code"]);
			if (errCode == 411)
			{
				ShowUI.InstantiateUI<LoginWarningUI>("LoginWarningUI");
				return;
			}
		}
		SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
		// In popup mode the player stays in the game: a missing Facebook picture or name is
		// fetched and the top panel is refreshed. In entry-scene mode the login continues to the
		// game.
		if (loginType == LOGIN_UI.LOGIN_BY_POPUP)
		{
			if (GetSocialType(result) == SOCIAL_TYPE.FACEBOOK)
			{
				if (FacebookUtil.instance.GetProfileSprite() == null)
				{
					FacebookUtil.instance.StartGetProfileImg(null);
				}
				if (string.IsNullOrEmpty(SingletonTemplate<PlayerInfo>.Instance.GetProfileName))
				{
					FacebookUtil.instance.StartGetProfileName();
				}
			}
			TopPanelUI.InstantiateUI().AfterConnectSocial();
		}
		else if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
		{
			GoToNextScene();
		}
	}

	/// <summary>
	/// Checks the device time first: if PlayerInfo reports it invalid, a message is shown and login
	/// restarts instead of loading anything.
	/// </summary>
	public void GoToNextScene()
	{
		if (!SingletonTemplate<PlayerInfo>.Instance.CheckDeviceTimeValid())
		{
			ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg").SetText("device time changed");
			RetryLogin();
		}
		else if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
		{
			WebManager.Instance.GAME_REQ_GETSCORE(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string Result)
			{
				QuestManager.GetInstance().ParseServerData(Result);
			});
			WebManager.Instance.GAME_REQ_GET_BLOCKS(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string Result)
			{
				Dictionary<string, object> dictionary = Json.Deserialize(Result) as Dictionary<string, object>;
				if (dictionary.ContainsKey("result"))
				{
					// Only the first row is used, and its "block_info" is passed on as a string.
					List<object> list = dictionary["result"] as List<object>;
					if (list.Count > 0)
					{
						Dictionary<string, object> row = list[0] as Dictionary<string, object>;
						if (row.ContainsKey("block_info"))
						{
							SingletonTemplate<SaveBlockShop>.Instance.SaveServerToLocal(row["block_info"].ToString());
						}
					}
				}
			});
			WebManager.Instance.GAME_REQ_GET_FRIEND_BY_UID(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string result)
			{
				Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
				if (dictionary.ContainsKey("result"))
				{
					List<object> list = dictionary["result"] as List<object>;
					// Each server friend either updates the PlayerInfo entry with the same uuid or
					// is appended as a new one, so repeated logins do not duplicate entries; a
					// uuid that fails to parse becomes 0.
					for (int i = 0; i < list.Count; i++)
					{
						Dictionary<string, object> friendJson = list[i] as Dictionary<string, object>;
						FriendData friendData = new FriendData();
						ulong uid = 0uL;
						ulong.TryParse(friendJson["uuid"].ToString(), out uid);
						if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
						{
							friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(uid);
						}
						else
						{
							SingletonTemplate<PlayerInfo>.Instance.FriendList.Add(friendData);
						}
						friendData.UId = uid;
						friendData.SocialId = friendJson["social_id"].ToString();
						friendData.SocialName = friendJson["social_name"].ToString();
						friendData.Level = Convert.ToInt32(friendJson["user_level"]);
						friendData.ProfileImgName = friendJson["profile_image"].ToString();
						friendData.CanSend = (bool)friendJson["can_send_heart"];
						friendData.DateLogin = UnityUtil.GetDateTime(friendJson["updated_at"].ToString());
					}
				}
			});
			WebManager.Instance.GAME_REQ_GETTILE(SingletonTemplate<PlayerInfo>.Instance.GetUuid, delegate(string Result)
			{
				Dictionary<string, object> dictionary = Json.Deserialize(Result) as Dictionary<string, object>;
				if (dictionary.ContainsKey("result"))
				{
					List<object> list = dictionary["result"] as List<object>;
					if (list.Count > 0)
					{
						Dictionary<string, object> row = list[0] as Dictionary<string, object>;
						if (row.ContainsKey("tile_info"))
						{
							SingletonTemplate<SaveTileScene>.Instance.SaveLocal(row["tile_info"].ToString());
						}
					}
				}
				// This call sits outside the result checks, so the game scene loads even when no
				// tile data came back.
				GoToGameScene();
			});
		}
		else
		{
			// Popup mode loads InGame directly by scene name rather than from the asset bundle.
			SceneManager.LoadScene("InGame");
		}
	}

	/// <summary>
	/// Coroutine that waits for AssetBundleManager to load the level, then hands over to
	/// GoToGameScene; a null request ends it without loading.
	/// </summary>
	protected IEnumerator InstantiateSceneObjectAsync(string assetBundleName, string assetName)
	{
		AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(assetBundleName, assetName, false);
		if (request == null)
		{
			yield break;
		}
		yield return StartCoroutine(request);
		GoToGameScene();
		yield return null;
	}

	/// <summary>
	/// Loads each scene in the already loaded "ingame" bundle whose path contains "InGame", using
	/// the file name without extension. Example: a path "Assets/Scenes/InGame.unity" yields
	/// "InGame". If the bundle is not loaded, nothing happens.
	/// </summary>
	public void GoToGameScene()
	{
		string error = string.Empty;
		LoadedAssetBundle loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle("ingame", out error);
		if (loadedAssetBundle != null)
		{
			string[] allScenePaths = loadedAssetBundle.m_AssetBundle.GetAllScenePaths();
			for (int i = 0; i < allScenePaths.Length; i++)
			{
				if (allScenePaths[i].Contains("InGame"))
				{
					string scenePath = Path.GetFileNameWithoutExtension(allScenePaths[i]);
					StartCoroutine(LoadSceneByAssetBundle(scenePath, SceneLoaded));
				}
			}
		}
	}

	private IEnumerator LoadSceneByAssetBundle(string scenePath, UnityAction<Scene, LoadSceneMode> loadedSceneCallback)
	{
		// Attaching the handler after the load starts still works, because the loaded event cannot
		// fire before this coroutine yields.
		AsyncOperation async = SceneManager.LoadSceneAsync(scenePath);
		SceneManager.sceneLoaded += loadedSceneCallback;
		while (!async.isDone)
		{
			// Unity holds load progress at 0.9 while activation is disallowed. Once progress
			// passes 0.8 activation is permitted, so isDone can become true and the loop ends.
			async.allowSceneActivation = (async.progress > 0.8f);
			yield return null;
		}
	}

	/// <summary>
	/// Detaches itself so it runs once per load, then frees assets no longer referenced after the
	/// switch.
	/// </summary>
	private void SceneLoaded(Scene scene, LoadSceneMode sceneMode)
	{
		SceneManager.sceneLoaded -= SceneLoaded;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Returns to the login scene with entry-scene mode set, so the next Login runs the full flow
	/// rather than the popup link.
	/// </summary>
	public void GoToLoginScene()
	{
		MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.LOGIN);
		loginType = LOGIN_UI.LOGIN_BY_ENTER_SCENE;
		SceneManager.LoadScene("LoginScene");
	}

	/// <summary>
	/// Button entry for linking Facebook from inside the game. Popup mode makes HandleResult link
	/// the account to the current uuid rather than switch accounts.
	/// </summary>
	public void LoginByFbBtn()
	{
		loginType = LOGIN_UI.LOGIN_BY_POPUP;
		if (!FB.IsInitialized)
		{
			FB.Init(delegate
			{
				OnInitCompleteByBtn();
			}, delegate(bool v)
			{
				OnHideUnity(v);
			});
		}
		else
		{
			OnInitCompleteByBtn();
		}
	}

	/// <summary>
	/// Entry-scene check: an active Facebook session skips the login dialog, fetches friends
	/// without a window and continues. Otherwise the dialog result arrives in HandleResult.
	/// </summary>
	private void OnInitComplete()
	{
		if (FB.IsInitialized)
		{
			if (!FB.IsLoggedIn)
			{
				CallFBLogin();
			}
			else if (FB.IsLoggedIn)
			{
				GetFBFriends(false);
				GoToNextScene();
			}
		}
	}

	/// <summary>
	/// The button variant always shows the login dialog, logging out an existing session first so a
	/// fresh login result reaches HandleResult.
	/// </summary>
	private void OnInitCompleteByBtn()
	{
		if (FB.IsInitialized)
		{
			if (!FB.IsLoggedIn)
			{
				CallFBLogin();
			}
			else if (FB.IsLoggedIn)
			{
				FB.LogOut();
				CallFBLogin();
			}
		}
	}

	/// <summary>
	/// Requests profile, email and friends read permissions; the friends permission is what lets
	/// GetFBFriends read /me/friends.
	/// </summary>
	private void CallFBLogin()
	{
		FB.LogInWithReadPermissions(new List<string>
		{
			"public_profile",
			"email",
			"user_friends"
		}, HandleResult);
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	/// <summary>
	/// Sorts the Facebook login result. Null, error and empty responses show a message and retry
	/// only in entry-scene mode. A cancel shows LoginUI in entry-scene mode. A non-empty raw result
	/// with an active session switches accounts or links by loginType.
	/// </summary>
	protected void HandleResult(IResult result)
	{
		if (result == null)
		{
			ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg").SetText("Null Response\n");
			if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
			{
				RetryLogin();
			}
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg").SetText(result.Error);
			if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
			{
				RetryLogin();
			}
		}
		else if (result.Cancelled)
		{
			if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
			{
				ShowUI.InstantiateUI<LoginUI>("LoginUI");
			}
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			if (FB.IsLoggedIn)
			{
				if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
				{
					LoginByFB(result.RawResult);
				}
				else if (loginType == LOGIN_UI.LOGIN_BY_POPUP)
				{
					LoginByFB_INGAME(result.RawResult);
				}
			}
		}
		else
		{
			ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg").SetText("Empty Response");
			if (loginType == LOGIN_UI.LOGIN_BY_ENTER_SCENE)
			{
				RetryLogin();
			}
		}
	}

	/// <summary>
	/// Compares the Facebook id with the social_id in the saved user record. A match keeps the
	/// current account; a different id discards local data and asks the server for the account
	/// linked to that id.
	/// </summary>
	private void LoginByFB(string resultText)
	{
		string userId = GetUserId(resultText);
		string userName = GetUserName(resultText);
		temp_social_id = userId;
		temp_social_name = userName;
		SingletonTemplate<PlayerInfo>.Instance.SetProfileName(userName);
		string savedSocialId = SingletonTemplate<PlayerInfo>.Instance.UserJsonRoot["social_id"].ToString();
		if (userId == savedSocialId)
		{
			GetFBFriends(false);
			GoToNextScene();
			return;
		}
		// The device is switching accounts from here, so the local save and cached server data are
		// cleared before the social login reply replaces them.
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalSave();
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalServerData();
		WebManager.Instance.GAME_REQ_LOGINSOCIAL(userId, delegate(string result)
		{
			int error_code = 0;
			if (HasError(result, out error_code))
			{
				// Error code 412 from the social login leads to creating a new account and linking
				// it to this Facebook id, using the temp fields set above.
				if (error_code == 412)
				{
					REQ_CreateUserAndConnectSocialFB();
					return;
				}
				RetryLogin();
			}
			Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
			if (dictionary.ContainsKey("result"))
			{
				Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
				SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				int uniqueGID = UnityUtil.GetUniqueGID();
				GetFBFriends(false);
				GoToNextScene();
			}
		});
	}

	/// <summary>
	/// In-game link: the current uuid is linked to the Facebook id without comparing or clearing
	/// local data, and AfterConnectSocialSuccess handles the reply.
	/// </summary>
	private void LoginByFB_INGAME(string resultText)
	{
		string userId = GetUserId(resultText);
		string userName = GetUserName(resultText);
		temp_social_id = userId;
		temp_social_name = userName;
		SingletonTemplate<PlayerInfo>.Instance.SetProfileName(userName);
		REQ_ConnectFB(SingletonTemplate<PlayerInfo>.Instance.GetUuid, userId, userName);
	}

	/// <summary>
	/// Game Center counterpart of LoginByFB, with the same saved-id comparison and 412 handling but
	/// no friends fetch.
	/// </summary>
	private void LoginByGameCenter()
	{
		string id = Social.localUser.id;
		string userName = Social.localUser.userName;
		temp_social_id = id;
		temp_social_name = userName;
		SingletonTemplate<PlayerInfo>.Instance.SetProfileName(userName);
		string savedSocialId = SingletonTemplate<PlayerInfo>.Instance.UserJsonRoot["social_id"].ToString();
		if (id == savedSocialId)
		{
			GoToNextScene();
			return;
		}
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalSave();
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalServerData();
		WebManager.Instance.GAME_REQ_LOGINSOCIAL(id, delegate(string result)
		{
			int error_code = 0;
			if (HasError(result, out error_code))
			{
				if (error_code == 412)
				{
					REQ_CreateUserAndConnectSocialGC();
					return;
				}
				RetryLogin();
			}
			Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
			if (dictionary.ContainsKey("result"))
			{
				Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
				SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
				int uniqueGID = UnityUtil.GetUniqueGID();
				GoToNextScene();
			}
		});
	}

	/// <summary>
	/// Links the current uuid to Game Center. Only a forced connect also sets the profile name, and
	/// forceConnect is passed on to the request.
	/// </summary>
	private void LoginByGameCenter_INGAME(bool forceConnect = false)
	{
		string id = Social.localUser.id;
		string userName = Social.localUser.userName;
		temp_social_id = id;
		temp_social_name = userName;
		if (forceConnect)
		{
			SingletonTemplate<PlayerInfo>.Instance.SetProfileName(userName);
		}
		REQ_ConnectGameCenter(SingletonTemplate<PlayerInfo>.Instance.GetUuid, id, userName, forceConnect);
	}

	/// <summary>
	/// Repeats the Game Center link with forceConnect set.
	/// </summary>
	public void DataOverWriteAndLogin()
	{
		LoginByGameCenter_INGAME(true);
	}

	/// <summary>
	/// Most failure paths end here: after 5 seconds Login runs again from the start and re-reads
	/// local data. Each call starts its own coroutine, so two failures start two retries.
	/// </summary>
	public void RetryLogin()
	{
		StartCoroutine(StartRetryLogin());
	}

	private IEnumerator StartRetryLogin()
	{
		yield return new WaitForSeconds(5f);
		Login();
	}

	/// <summary>
	/// Logs in with the social id from the last social login, stores the returned user, unloads
	/// InGame and returns to the login scene. With no social id captured it does nothing.
	/// </summary>
	public void LoginSocialData()
	{
		if (!string.IsNullOrEmpty(temp_social_id))
		{
			WebManager.Instance.GAME_REQ_LOGINSOCIAL(temp_social_id, delegate(string result)
			{
				int error_code = 0;
				if (HasError(result, out error_code))
				{
					RetryLogin();
				}
				Dictionary<string, object> dictionary = Json.Deserialize(result) as Dictionary<string, object>;
				if (dictionary.ContainsKey("result"))
				{
					Dictionary<string, object> userJsonData = dictionary["result"] as Dictionary<string, object>;
					SingletonTemplate<PlayerInfo>.Instance.SetUserInfoJson(userJsonData);
					SceneManager.UnloadSceneAsync("InGame");
					GoToLoginScene();
				}
			});
		}
	}

	/// <summary>
	/// Clears the shared friend list and both local stores; it does not sign out of Facebook or
	/// Game Center.
	/// </summary>
	public void LogOut()
	{
		friendDataList.Clear();
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalSave();
		SingletonTemplate<PlayerInfo>.Instance.ClearLocalServerData();
	}

	/// <summary>
	/// Queries Facebook friends only while the SDK is initialized and logged in; showWnd picks
	/// which handler receives the result, and only HandleFriendsList opens a window.
	/// </summary>
	public void GetFBFriends(bool showWnd = true)
	{
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			if (showWnd)
			{
				FB.API("/me/friends?fields=id,first_name,last_name", HttpMethod.GET, HandleFriendsList);
			}
			else
			{
				FB.API("/me/friends?fields=id,first_name,last_name", HttpMethod.GET, HandleFriendsListNoWnd);
			}
		}
	}

	/// <summary>
	/// Sends the Facebook friend ids to the game server to learn which have accounts, merges those
	/// into PlayerInfo.FriendList and rebuilds friendDataList. An empty Facebook list opens the
	/// window with an empty list without asking the server.
	/// </summary>
	private void HandleFriendsList(IResult result)
	{
		string socialIds = string.Empty;
		if (string.IsNullOrEmpty(result.RawResult))
		{
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		List<object> list = new List<object>();
		if (!dictionary.ContainsKey("data"))
		{
			return;
		}
		list = (List<object>)dictionary["data"];
		int count = list.Count;
		if (count == 0)
		{
			friendDataList = new List<FriendData>();
			ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI").Init(friendDataList);
			return;
		}
		// Builds a comma-separated id list with no trailing comma; ids 11, 22 and 33 give
		// "11,22,33".
		for (int i = 0; i < count; i++)
		{
			Dictionary<string, object> fbFriend = list[i] as Dictionary<string, object>;
			socialIds += fbFriend["id"].ToString();
			if (i < count - 1)
			{
				socialIds += ",";
			}
		}
		WebManager.Instance.GAME_REQ_GETFRIENDS(SingletonTemplate<PlayerInfo>.Instance.GetUuid, socialIds, delegate(string jsonResult)
		{
			Dictionary<string, object> serverRoot = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (serverRoot.ContainsKey("result"))
			{
				List<object> serverFriends = serverRoot["result"] as List<object>;
				friendDataList = new List<FriendData>();
				for (int j = 0; j < serverFriends.Count; j++)
				{
					Dictionary<string, object> friendJson = serverFriends[j] as Dictionary<string, object>;
					FriendData friendData = new FriendData();
					ulong uid = 0uL;
					ulong.TryParse(friendJson["uuid"].ToString(), out uid);
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
					{
						friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(uid);
					}
					else
					{
						SingletonTemplate<PlayerInfo>.Instance.FriendList.Add(friendData);
					}
					friendData.UId = uid;
					friendData.SocialId = friendJson["social_id"].ToString();
					friendData.SocialName = friendJson["social_name"].ToString();
					friendData.Level = Convert.ToInt32(friendJson["user_level"]);
					friendData.ProfileImgName = friendJson["profile_image"].ToString();
					friendData.CanSend = (bool)friendJson["can_send_heart"];
					friendData.DateLogin = UnityUtil.GetDateTime(friendJson["updated_at"].ToString());
					friendDataList.Add(friendData);
				}
				ShowUI.InstantiateUI<FriendsListUI>("FriendsListUI").Init(SingletonTemplate<PlayerInfo>.Instance.FriendList);
			}
		});
	}

	/// <summary>
	/// Same as HandleFriendsList but opens no window. An empty Facebook list returns early, leaving
	/// friendDataList as it was.
	/// </summary>
	private void HandleFriendsListNoWnd(IResult result)
	{
		string socialIds = string.Empty;
		if (string.IsNullOrEmpty(result.RawResult))
		{
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		List<object> list = new List<object>();
		if (!dictionary.ContainsKey("data"))
		{
			return;
		}
		list = (List<object>)dictionary["data"];
		int count = list.Count;
		if (count == 0)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			Dictionary<string, object> fbFriend = list[i] as Dictionary<string, object>;
			socialIds += fbFriend["id"].ToString();
			if (i < count - 1)
			{
				socialIds += ",";
			}
		}
		WebManager.Instance.GAME_REQ_GETFRIENDS(SingletonTemplate<PlayerInfo>.Instance.GetUuid, socialIds, delegate(string jsonResult)
		{
			Dictionary<string, object> serverRoot = Json.Deserialize(jsonResult) as Dictionary<string, object>;
			if (serverRoot.ContainsKey("result"))
			{
				List<object> serverFriends = serverRoot["result"] as List<object>;
				friendDataList = new List<FriendData>();
				for (int j = 0; j < serverFriends.Count; j++)
				{
					Dictionary<string, object> friendJson = serverFriends[j] as Dictionary<string, object>;
					FriendData friendData = new FriendData();
					ulong uid = 0uL;
					ulong.TryParse(friendJson["uuid"].ToString(), out uid);
					if (SingletonTemplate<PlayerInfo>.Instance.CheckAlreadyFriend(uid))
					{
						friendData = SingletonTemplate<PlayerInfo>.Instance.GetFriendByUid(uid);
					}
					else
					{
						SingletonTemplate<PlayerInfo>.Instance.FriendList.Add(friendData);
					}
					friendData.UId = uid;
					friendData.SocialId = friendJson["social_id"].ToString();
					friendData.SocialName = friendJson["social_name"].ToString();
					friendData.Level = Convert.ToInt32(friendJson["user_level"]);
					friendData.ProfileImgName = friendJson["profile_image"].ToString();
					friendData.CanSend = (bool)friendJson["can_send_heart"];
					friendData.DateLogin = UnityUtil.GetDateTime(friendJson["updated_at"].ToString());
					friendDataList.Add(friendData);
				}
			}
		});
	}

	/// <summary>
	/// Opens InvitableFriendsListUI only when the "data" array is non-empty; the list itself is not
	/// passed to the UI.
	/// </summary>
	private void HandleInvitableList(IResult result)
	{
		if (string.IsNullOrEmpty(result.RawResult))
		{
			return;
		}
		Dictionary<string, object> dictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
		List<object> list = new List<object>();
		if (!dictionary.ContainsKey("data"))
		{
			return;
		}
		list = (List<object>)dictionary["data"];
		int count = list.Count;
		if (count != 0)
		{
			ShowUI.InstantiateUI<InvitableFriendsListUI>("InvitableFriendsListUI");
		}
	}

	/// <summary>
	/// Registers each new Firebase token under the uuid PlayerInfo holds at that moment; the server
	/// reply is ignored.
	/// </summary>
	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		Debug.Log("Received Registration Token");
		WebManager.Instance.GAME_REQ_REGISTER_FIREBASE_TOKEN(SingletonTemplate<PlayerInfo>.Instance.GetUuid, token.Token, delegate(string result)
		{
		});
	}

	/// <summary>
	/// Logs only the sender of an incoming message, at error level, and takes no other action.
	/// </summary>
	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		Debug.LogError("Received a new message from: " + e.Message.From);
	}

	/// <summary>
	/// Button entry for linking Game Center in popup mode. A failed authentication schedules
	/// RetryLogin, which reruns Login while popup mode is still set.
	/// </summary>
	public void LoginByGameCenterBtn()
	{
		loginType = LOGIN_UI.LOGIN_BY_POPUP;
		if (!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate(delegate(bool success)
			{
				if (success)
				{
					LoginByGameCenter_INGAME();
				}
				else
				{
					RetryLogin();
				}
			});
		}
		else
		{
			LoginByGameCenter_INGAME();
		}
	}

	/// <summary>
	/// Shows a message, waits 5 seconds, then returns to the login scene in entry-scene mode.
	/// </summary>
	private IEnumerator ErrorInstanceEndLogin(string wnd_msg)
	{
		UI_InstanceMsg msg = ShowUI.InstantiateUI<UI_InstanceMsg>("UI_InstanceMsg");
		msg.SetText(wnd_msg);
		yield return new WaitForSeconds(5f);
		GoToLoginScene();
		yield return null;
	}
}
