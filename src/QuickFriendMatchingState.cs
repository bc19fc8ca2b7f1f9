/*
 * Starts a friend match by showing a blocking loading popup, locking input, opening a socket.io
 * connection stored on MultiGameMgr and registering handlers on it. When the server's "connected"
 * event brings this client's socket id, ConnectSocket asks the web server to enter a lobby with
 * the friend's uuid. Later server events either hand room and player data to MultiGameMgr or end
 * the attempt by setting DISCONNECT and switching scene. Update returns after one frame and has no
 * timeout, so while nothing arrives, closing the popup is the only way out.
 */
using UnityEngine;
using System.Collections;

public class QuickFriendMatchingState : SceneState
{
    ShopPanelUI objPanel;
    TopPanelUI topBarUI;
    PopupConfirm popup;

    /// <summary>
    /// Filled from the "connected" event and passed to EnterRoom and JsonToPlayer, so MultiGameMgr
    /// receives this client's id with each payload.
    /// </summary>
    string playerSocketId = string.Empty;
    socket.io.SystemEvents curSocketState = socket.io.SystemEvents.disconnect;
    /// <summary>
    /// Counts "waiting" events; it is reset to 0 each time the message is shown.
    /// </summary>
    int waiting_msg_print = 0;

    public QuickFriendMatchingState()
    {
        state = CheckUISceneState.QUICK_MATCHING;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        // If a match is already running, entering this state does nothing.
        if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.START_GAME)
            yield break;

        MonoSingleton<MultiGameMgr>.instance.GAMETYPE = MULTI_GAME_TYPE.MULTI_MATCH;
        popup = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
        popup.m_txtContents.text = Localization.instance.Get("matching_msg");
        popup.Init(() => { }, () => { });
        // Cancelling the popup drops the socket and turns off the bottom-menu toggle recorded with
        // SetLastIdx below.
        popup.SetCloseFunc(() => {
            Disconnect();
            BottomMenuUI botmenu = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu");
            botmenu.SetToggleOn(popup.GetLastIDX, false);
        });
        popup.m_btnYes.gameObject.SetActive(false);
        popup.m_btnNo.gameObject.SetActive(false);
        popup.ShowLoadingObj();
        popup.ShowBlurBg();

        int idx = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu").LastOnIdx;
        // Records which bottom-menu toggle was on, for the close action above.
        popup.SetLastIdx(idx);

        // Everything stays locked until the server sends "lobbyIn" or the popup is cancelled.
        MonoSingleton<LockObject>.instance.LockAll();
        AddNetworkEvent();
        AddCustomEvent();
        yield return null;
    }

    void AddNetworkEvent()
    {
        string host = "http://game-server.example:3000/";
        playerSocketId = string.Empty;

        MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.TRY_CONNECT);
        // Connect
        MonoSingleton<MultiGameMgr>.instance.CurSocket = socket.io.Socket.Connect(host);

        // A connect that arrives while the state is START_GAME ends the match as a failure instead
        // of rejoining it.
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.connect, () => {
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.START_GAME)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
            }
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.reconnect, (reconnectAttempt) => {
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.RECONNECT);
        });

        // Any disconnect or connect timeout sends the player to MULTIGAME_FAILED, whatever state
        // was current.
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.disconnect, () => {
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.connectTimeOut, () => {
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("connected", (data) => {
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.START_GAME)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
                return;
            }

            // A second "connected" while the state is already CONNECT is ignored, so the lobby
            // request is sent once per connection.
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.CONNECT)
                return;

            // The id arrives wrapped in quotes, so a payload "\"k7\"" becomes k7.
            playerSocketId = data.Replace("\"", string.Empty);

            ConnectSocket(playerSocketId);
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.CONNECT);
        });
    }

    void AddCustomEvent()
    {
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("lobbyIn", (data) => {
            // 입장
            MonoSingleton<LockObject>.instance.UnlockAll();
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("roomIn", (data) => {

            // The cancel callback is detached before hiding, so it no longer stays attached once a
            // room is found.
            if (popup != null)
            {
                popup.SetCloseFunc(null);
                popup.Hide();
            }

            // MiniJSON yields a Dictionary<string, object> for a JSON object; for any other
            // payload the cast gives null and EnterRoom receives null.
            IDictionary room = MiniJSON.Json.Deserialize(data) as IDictionary;
            MonoSingleton<MultiGameMgr>.instance.EnterRoom(room as System.Collections.Generic.Dictionary<string, object>, playerSocketId);
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("roomOut", (data) => {
            // Only the first ending event acts: once DISCONNECT is set, later roomOut or time_over
            // events are ignored.
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState != MULTI_GAME_STATE.DISCONNECT)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED_PLAYEROUT);
            }
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("waiting", (data) => {
            // The message appears on every fourth event: counts 1, 2 and 3 do nothing, while 4
            // shows it and resets the counter to 0.
            waiting_msg_print++;
            if (waiting_msg_print > 3)
            {
                MultiGameUI multiui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
                multiui.AddTxtMsg(Localization.instance.Get("disconnect_player"));
                waiting_msg_print = 0;
            }
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("disconnect_player", (data) => {
            MultiGameUI multiui = ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame");
            multiui.AddTxtMsg(Localization.instance.Get("disconnect_player"));
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("time_over", (data) => {
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState != MULTI_GAME_STATE.DISCONNECT)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                // More than 40 breaks counts as a clear, so 41 clears and 40 fails on time; only
                // the clear path closes the socket here.
                if (SingletonGameObject<InGameManager>.Instance.score_checker.BreakCnt > 40)
                {
                    MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_CLEAR);
                    MonoSingleton<MultiGameMgr>.instance.DisconnectSocket();
                }
                else
                    MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED_TIMEOVER);

                MultiGameUI multiui = ShowUI.GetInstanceUI<MultiGameUI>("UI_MultiGame");
                multiui.Hide();
            }
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("reconnectPlayer", (data) => {
            if (popup != null)
            {
                popup.SetCloseFunc(null);
                popup.Hide();
            }
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("update", (data) => {
            MonoSingleton<LockObject>.instance.UnlockGameObject();
            // Each element of the JSON array is handed to JsonToPlayer together with this client's
            // socket id.
            IList players = MiniJSON.Json.Deserialize(data) as IList;
            foreach (object item in players)
                MonoSingleton<MultiGameMgr>.instance.JsonToPlayer(item as System.Collections.Generic.Dictionary<string, object>, playerSocketId);
        });
    }

    /// <summary>
    /// Lifts every lock and shows the player objects again, whether or not a match was found.
    /// </summary>
    public override IEnumerator Exit()
    {
        MonoSingleton<LockObject>.instance.UnlockAll();
        SingletonGameObject<TileMgr>.Instance.SetInGameMode();
        SingletonGameObject<TileMgr>.Instance.SetActivePlayerObjects(1, true);
        yield return null;
    }

    void ConnectSocket(string socketId)
    {
        ulong from_uuid = 0L;
        ulong to_uuid = 0L;

        // An empty InGameManager.uuid keeps the stored player id; otherwise it is parsed and
        // stored first, and GetUuid below reads it back.
        if (!string.IsNullOrEmpty(InGameManager.uuid))
        {
            from_uuid = ulong.Parse(InGameManager.uuid);
            SingletonTemplate<PlayerInfo>.Instance.SetPlayerUId(from_uuid);
        }

        // With no friend uuid, the request goes out with 0 as the friend.
        if (!string.IsNullOrEmpty(InGameManager.friend_uuid))
            to_uuid = ulong.Parse(InGameManager.friend_uuid);

        ulong player_uuid = SingletonTemplate<PlayerInfo>.Instance.GetUuid;
        int block_id = SingletonTemplate<PlayerInfo>.Instance.GetBlockId();

        // The reply callback is empty; this class reacts only to socket events.
        WebManager.Instance.GAME_REQ_ENTER_FRIEND_LOBBY(player_uuid, socketId, to_uuid, block_id, 0, delegate (string result) {});
    }

    void Disconnect()
    {
        // The "disconnect" message is emitted only on a live socket, while DisconnectSocket and
        // the unlock run in every case.
        if (MonoSingleton<MultiGameMgr>.instance.CurSocket != null && MonoSingleton<MultiGameMgr>.instance.CurSocket.IsConnected)
            MonoSingleton<MultiGameMgr>.instance.CurSocket.Emit("disconnect");

        MonoSingleton<MultiGameMgr>.instance.DisconnectSocket();
        MonoSingleton<LockObject>.instance.UnlockAll();
    }
}
