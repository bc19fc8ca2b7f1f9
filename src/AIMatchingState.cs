/*
 * Runs the AI quick-match scene. Update shows a matching popup and waits three seconds; unless the
 * popup was closed, it loads a room JSON text picked at random from an asset bundle and registers
 * socket handlers. When "roomIn" arrives, that stored JSON is edited with the local player's uid
 * and block id, the opponent's profile image is loaded from a second bundle, and AIMultiMgr enters
 * the room. Later events feed player updates or switch the scene state. The loaders and handlers
 * share result_text and playerSocketId, and the handlers are registered only after result_text has
 * been filled.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;

public class AIMatchingState : SceneState
{
    /// <summary>
    /// Bundle searched for room texts; the asset name inside it is built separately as
    /// "room_dummy_" plus a random index.
    /// </summary>
    public string assetBundleName = "room_dummy";
    /// <summary>
    /// Bundle searched for profile images, with asset names "img_dummy_" plus a random index.
    /// </summary>
    public string assetBundleImgName = "img_dummy";
    /// <summary>
    /// Room JSON text written by the bundle loaders and parsed by the "roomIn" handler; it keeps
    /// its previous value if a load finds no AssetBundle.
    /// </summary>
    public string result_text = string.Empty;
    public string result_image = string.Empty;
    /// <summary>
    /// Socket id of player1 from the room JSON; passed to EnterRoom and to each JsonToPlayer call.
    /// </summary>
    string playerSocketId = string.Empty;
    private ShopPanelUI objPanel;
    TopPanelUI topBarUI;
    /// <summary>
    /// Kept as a field so the "roomIn" handler can hide the matching popup.
    /// </summary>
    private PopupConfirm popup;
    private int waiting_msg_print = 0;

    // AIMatchingState Construct.
    public AIMatchingState()
    {
        state = CheckUISceneState.QUICK_MATCHING;
    }

    // Sets the "main controller object" for this scene. Called by GameSceneChanger class.
    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    // Update function for this scene. Called by GameSceneChanger class.
    public override IEnumerator Update()
    {
        bool bExit = false;
        // Marks the multiplayer mode as AI match before any popup or socket setup happens.
        MonoSingleton<MultiGameMgr>.instance.GAMETYPE = MULTI_GAME_TYPE.AI_MATCH;

        popup = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
        popup.m_txtContents.text = Localization.instance.Get("matching_msg");
        // Both button callbacks do nothing, and both buttons are hidden just below.
        popup.Init(() =>
        {
            return;
        }, () =>
        {
            return;
        });
        // Closing the popup switches off the bottom menu toggle saved through SetLastIdx and sets
        // bExit, which stops matching at the check after the wait.
        popup.SetCloseFunc(() =>
        {
            var bottomUI = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu");
            bottomUI.SetToggleOn(popup.GetLastIDX, false);
            bExit = true;
            return;
        });
        popup.m_btnYes.gameObject.SetActive(false);
        popup.m_btnNo.gameObject.SetActive(false);
        popup.ShowLoadingObj();
        popup.ShowBlurBg();

        // Remembers which bottom menu entry was on, so the close callback can turn that entry off
        // again.
        int idx = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu").LastOnIdx;
        popup.SetLastIdx(idx);

        // Fixed three-second wait; closing the popup during it ends the coroutine before any room
        // text loads or any handler is registered.
        yield return new WaitForSeconds(3f);
        if (bExit)
            yield break;
        yield return GetFakeRoomData();

        AddNetworkEvent();
        AddCustomEvent();
        yield return null;
    }

    void AddNetworkEvent()
    {
        // Clears the socket id left from an earlier match before "roomIn" sets it again.
        playerSocketId = string.Empty;
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("connected", (string data) =>
        {
            return;
        });
    }

    /// <summary>
    /// 유저 이렇게 연결
    /// </summary>
    void AddCustomEvent()
    {
        //방없는데 들어옴
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("lobbyIn", (string data) =>
        {
            MonoSingleton<LockObject>.instance.UnlockAll();
            return;
        });

        //방입장
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("roomIn", (string data) =>
        {
            // The close callback is detached from the popup before it hides.
            if (popup != null)
            {
                popup.SetCloseFunc(null);
                popup.Hide();
            }

            // Parses the room JSON loaded by GetFakeRoomData, not the event payload in data; a
            // JSON array would give null through the as cast.
            Dictionary<string, object> roomInfo = Json.Deserialize(result_text) as Dictionary<string, object>;
            if (roomInfo.ContainsKey("player1"))
            {
                Dictionary<string, object> player1_info = roomInfo["player1"] as Dictionary<string, object>;
                // player1 is the local side: its sid becomes playerSocketId, and its uid is
                // overwritten with this player's uuid.
                if (player1_info.ContainsKey("sid"))
                    playerSocketId = player1_info["sid"].ToString();

                //내꺼 대입
                if (player1_info.ContainsKey("uid"))
                    player1_info["uid"] = SingletonTemplate<PlayerInfo>.Instance.GetUuid.ToString();
            }

            if (roomInfo.ContainsKey("player2"))
            {
                Dictionary<string, object> player2_info = roomInfo["player2"] as Dictionary<string, object>;
                // Only player2's uid is read, as the key under which its profile sprite is stored;
                // the coroutine is started on InGameManager.
                if (player2_info.ContainsKey("uid")) // 상대 UID로 이미지 가져오기.
                {
                    string uid = player2_info["uid"].ToString();
                    SingletonGameObject<InGameManager>.Instance.StartCoroutine(GetFakeImg(uid));
                }
            }

            // blockId1 is replaced only when the key already exists, using the local player's
            // block id.
            if (roomInfo.ContainsKey("blockId1"))
            {
                roomInfo["blockId1"] = SingletonTemplate<PlayerInfo>.Instance.GetBlockId();
            }

            // EnterRoom gets the edited dictionary and player1's socket id, which stays empty if
            // player1 had no sid.
            MonoSingleton<AIMultiMgr>.instance.EnterRoom(roomInfo, playerSocketId);
            return;
        });

        //방으로 돌아옴
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("roomOut", (string data) =>
        {
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED_PLAYEROUT);
            return;
        });

        //사용하지 않음
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("waiting", (string data) =>
        {
            return;
        });

        //유저가 연결 끊김
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("disconnect_player", (string data) =>
        {
            // Creates a new MultiGameUI instance to show the localized disconnect message.
            MultiGameUI gameUI = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
            gameUI.AddTxtMsg(Localization.instance.Get("disconnect_player"));
            return;
        });

        //시간종료
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("time_over", (string data) =>
        {
            // Strictly more than 40 breaks clears the stage: a BreakCnt of 41 leads to
            // MULTIGAME_CLEAR, while 40 or less leads to MULTIGAME_FAILED_TIMEOVER. The state
            // change happens before the game UI is hidden.
            if (SingletonGameObject<InGameManager>.Instance.score_checker.BreakCnt > 40)
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_CLEAR);
            else
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED_TIMEOVER);

            MultiGameUI gameUI = ShowUI.GetInstanceUI<MultiGameUI>("UI_MultiGame");
            gameUI.Hide();
            return;
        });

        //유저 재접속
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("reconnectPlayer", (string data) =>
        {
            return;
        });

        //플레이어 업데이트
        MonoSingleton<AIMultiMgr>.instance.CurSocket.On("update", (string data) =>
        {
            MonoSingleton<LockObject>.instance.UnlockGameObject();

            // The payload is parsed as a JSON array, and each element goes to JsonToPlayer
            // together with the local socket id.
            List<object> players = Json.Deserialize(data) as List<object>;
            foreach (var item in players)
            {
                MonoSingleton<AIMultiMgr>.instance.JsonToPlayer(item as Dictionary<string, object>, playerSocketId);
            }
            return;
        });
    }

    // Exit function for this scene. Called by GameSceneChanger class.
    public override IEnumerator Exit()
    {
        // Releases every lock, puts the tile manager into in-game mode and activates player
        // objects, passing 1 and true.
        MonoSingleton<LockObject>.instance.UnlockAll();
        TileMgr.Instance.SetInGameMode();
        TileMgr.Instance.SetActivePlayerObjects(1, true);
        yield return null;
    }

    private void ConnectSocket(string socketId)
    {
        // An empty or null InGameManager.uuid leaves the player uid untouched; otherwise it is
        // parsed as an unsigned integer and stored.
        ulong uuid = 0;
        if (!string.IsNullOrEmpty(InGameManager.uuid))
        {
            uuid = ulong.Parse(InGameManager.uuid);
            SingletonTemplate<PlayerInfo>.Instance.SetPlayerUId(uuid);
        }
    }

    private void Disconnect()
    {
        MonoSingleton<LockObject>.instance.UnlockAll();
    }

    IEnumerator GetFakeRoomData()
    {
        // 랜덤 해서 확인하기!
        int index = Random.Range(0, 11);
        // Random.Range with int bounds excludes the maximum, so index runs 0 to 10, giving
        // room_dummy_0 through room_dummy_10.
        string assetName = "room_dummy_" + index;
        InstantiateGameObject(assetBundleName, assetName);
        // Counts AI matches in PlayerPrefs. A missing key reads as 0 and a negative value is reset
        // to 0, so the first match stores 1.
        int matchCount = PlayerPrefs.GetInt("AI_MATCH_COUNT");
        if (matchCount < 0)
            matchCount = 0;
        matchCount++;
        PlayerPrefs.SetInt("AI_MATCH_COUNT", matchCount);
        yield return null;
    }

    private IEnumerator InstantiateGameObjectAsync(string assetBundleName, string assetName)
    {
        // Async form of the room text load: it requests the asset, runs the request as a coroutine
        // on InGameManager, then reads it as a TextAsset into result_text. A null request returns
        // without changing anything.
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(ScriptableObject));
        if (request == null)
            yield break;
        yield return SingletonGameObject<InGameManager>.Instance.StartCoroutine(request);

        TextAsset text = request.GetAsset<TextAsset>();

        result_text = text.text;
    }

    protected void InstantiateGameObject(string assetBundleName, string assetName)
    {
        string error = string.Empty;
        // Reads from a bundle that AssetBundleManager already holds, with no download step.
        LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
        AssetBundle assetBundle = bundle.m_AssetBundle;
        if (null != assetBundle)
        {
            TextAsset text = (TextAsset)assetBundle.LoadAsset(assetName);

            result_text = text.text;
        }
    }

    #region 프로필 이미지
    IEnumerator GetFakeImg(string uid)
    {
        // 랜덤 해서 확인하기!
        int index = Random.Range(0, 11);
        // Uses the same 0 to 10 range as the room text, chosen independently of the room index.
        string assetName = "img_dummy_" + index;
        InstantiateImage(assetBundleImgName, assetName, uid);
        yield return null;
    }

    private IEnumerator InstantiateImageAsync(string assetBundleName, string assetName, string uuid)
    {
        // Async form of the image load, requesting a Texture2D and storing it the same way as
        // InstantiateImage.
        var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Texture2D));
        if (request == null)
            yield break;
        yield return SingletonGameObject<InGameManager>.Instance.StartCoroutine(request);

        Texture2D tex = request.GetAsset<Texture2D>();                
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        if (!QuestManager.GetInstance().dicProfileImg.ContainsKey(uuid))
        {
            QuestManager.GetInstance().dicProfileImg.Add(uuid, spr);
        }

        yield return null;
    }

    protected void InstantiateImage(string assetBundleName, string assetName, string uuid)
    {
        string error = string.Empty;
        LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
        AssetBundle assetBundle = bundle.m_AssetBundle;
        if (null != assetBundle)
        {
            Texture2D tex = (Texture2D)assetBundle.LoadAsset(assetName);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            // The first sprite stored for a uid is kept; a later load for the same uid is dropped.
            if (!QuestManager.GetInstance().dicProfileImg.ContainsKey(uuid))
            {
                QuestManager.GetInstance().dicProfileImg.Add(uuid, spr);
            }
        }
    }
    #endregion
}
