/*
 * Runs a random quick match with the same socket.io handlers as the friend match, but the lobby
 * request carries only the player's uuid and socket id. Update keeps looping while isWaiting is
 * true, adding frame time to timeKeeper. If no event clears the flag within MaxTime seconds, it
 * drops the connection and switches to AI_QUICK_MATCHING. Room entry, room exit, a player leaving,
 * reconnect, disconnect, connect timeout and cancelling the popup all clear isWaiting, so the loop
 * ends on its next check.
 */
using System.Collections;

public class QuickMatchingState : SceneState
{
    ShopPanelUI objPanel;
    TopPanelUI topBarUI;

    string playerSocketId = string.Empty;
    socket.io.SystemEvents curSocketState = socket.io.SystemEvents.disconnect;
    /// <summary>
    /// Loop flag for Update; it is set true before the handlers are added and cleared by any event
    /// that settles the attempt.
    /// </summary>
    bool isWaiting;
    float timeKeeper;
    /// <summary>
    /// Seconds of waiting before falling back to an AI match.
    /// </summary>
    const float MaxTime = 7f;
    PopupConfirm popup;
    int waiting_msg_print = 0;

    public QuickMatchingState()
    {
        state = CheckUISceneState.QUICK_MATCHING;
    }

    public override void SetInterface(SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    public override IEnumerator Update()
    {
        // If a match is already running, this state returns at once without opening a socket or a
        // popup.
        if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.START_GAME)
            yield break;

        MonoSingleton<MultiGameMgr>.instance.GAMETYPE = MULTI_GAME_TYPE.MULTI_MATCH;
        popup = ShowUI.InstantiateUI<PopupConfirm>("PopupConfirm");
        popup.m_txtContents.text = Localization.instance.Get("matching_msg");
        popup.Init(() => {}, () => {});
        // Cancelling clears isWaiting first, so the wait loop stops along with the socket.
        popup.SetCloseFunc(() => {
            isWaiting = false;
            Disconnect();
            BottomMenuUI botmenu = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu");
            botmenu.SetToggleOn(popup.GetLastIDX, false);
        });
        popup.m_btnYes.gameObject.SetActive(false);
        popup.m_btnNo.gameObject.SetActive(false);
        popup.ShowLoadingObj();
        popup.ShowBlurBg();

        int idx = ShowUI.GetInstanceUI<BottomMenuUI>("UI_Root_BottomMenu").LastOnIdx;
        popup.SetLastIdx(idx);

        // Input stays locked until "lobbyIn" arrives or Disconnect runs on cancel or timeout.
        MonoSingleton<LockObject>.instance.LockAll();
        isWaiting = true;
        timeKeeper = 0f;
        AddNetworkEvent();
        AddCustomEvent();
        // Runs one pass per frame; the strict > means a total of exactly 7.0 s does not yet
        // trigger, while 6.99 + 0.02 = 7.01 does.
        while (isWaiting == true)
        {
            timeKeeper += UnityEngine.Time.deltaTime;
            if (timeKeeper > MaxTime)
            {
                // timeKeeper is a field, reset here and at the start of each wait, so a wait that
                // ended early carries nothing into the next attempt. At 60 fps the fallback fires
                // after about 421 frames.
                timeKeeper = 0f;
                Disconnect();
                // The AI match is requested after the socket is closed, and isWaiting is cleared
                // so the loop exits on its next check.
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.AI_QUICK_MATCHING);
                isWaiting = false;
            }

            // Yielding each frame lets deltaTime advance between checks.
            yield return null;
        }

        yield return null;
    }

    void AddNetworkEvent()
    {
        string host = "http://game-server.example:3000/";
        playerSocketId = string.Empty;

        MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.TRY_CONNECT);
        // Connect
        MonoSingleton<MultiGameMgr>.instance.CurSocket = socket.io.Socket.Connect(host);

        // A connect arriving while the state is START_GAME ends the match as a failure.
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

        // A dropped connection goes to MULTIGAME_FAILED and stops the wait, so the AI fallback
        // never fires afterwards.
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.disconnect, () => {
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
            isWaiting = false;
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On(socket.io.SystemEvents.connectTimeOut, () => {
            MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
            isWaiting = false;
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("connected", (data) => {
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.START_GAME)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
                return;
            }

            // Repeated "connected" events while the state is CONNECT are ignored, so one lobby
            // request is sent per connection.
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState == MULTI_GAME_STATE.CONNECT)
                return;

            // The quotes around the id are stripped, so a payload "\"k7\"" becomes k7.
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

            // The cancel callback is detached before hiding the popup once a room is found.
            if (popup != null)
            {
                popup.SetCloseFunc(null);
                popup.Hide();
            }

            // For a payload that is not a JSON object, the cast gives null and EnterRoom receives
            // null.
            IDictionary room = MiniJSON.Json.Deserialize(data) as IDictionary;
            // The wait ends before EnterRoom, so the timeout cannot switch scenes after a room was
            // joined.
            isWaiting = false;
            MonoSingleton<MultiGameMgr>.instance.EnterRoom(room as System.Collections.Generic.Dictionary<string, object>, playerSocketId);
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("roomOut", (data) => {
            // Only the first ending event changes the scene, but isWaiting is cleared in every
            // case.
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState != MULTI_GAME_STATE.DISCONNECT)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED_PLAYEROUT);
            }
            isWaiting = false;
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("waiting", (data) => {
            // The message shows on every fourth event; "waiting" does not clear isWaiting, so the
            // timeout keeps running.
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
            isWaiting = false;
        });

        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("time_over", (data) => {
            if (MonoSingleton<MultiGameMgr>.instance.CurMultiState != MULTI_GAME_STATE.DISCONNECT)
            {
                MonoSingleton<MultiGameMgr>.instance.SetMultiState(MULTI_GAME_STATE.DISCONNECT);
                // More than 40 breaks counts as a clear (41 clears, 40 fails on time), and only
                // the clear path closes the socket here.
                if(SingletonGameObject<InGameManager>.Instance.score_checker.BreakCnt > 40)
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

        // Hides the popup and ends the wait without entering a room in this handler.
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("reconnectPlayer", (data) => {
            if (popup != null)
            {
                popup.SetCloseFunc(null);
                popup.Hide();
            }
            isWaiting = false;
        });
        
        MonoSingleton<MultiGameMgr>.instance.CurSocket.On("update", (data) => {
            MonoSingleton<LockObject>.instance.UnlockGameObject();
            // Each element of the JSON array goes to JsonToPlayer together with this client's
            // socket id.
            IList players = MiniJSON.Json.Deserialize(data) as IList;
            foreach (object item in players)
                MonoSingleton<MultiGameMgr>.instance.JsonToPlayer(item as System.Collections.Generic.Dictionary<string, object>, playerSocketId);
        });
    }

    /// <summary>
    /// Lifts every lock and shows the player objects again, whether the attempt ended in a room, a
    /// failure or the AI fallback.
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

        // An empty InGameManager.uuid keeps the stored player id; otherwise it is parsed and
        // stored before GetUuid reads it.
        if (!string.IsNullOrEmpty(InGameManager.uuid))
        {
            from_uuid = ulong.Parse(InGameManager.uuid);
            SingletonTemplate<PlayerInfo>.Instance.SetPlayerUId(from_uuid);
        }

        ulong player_uuid = SingletonTemplate<PlayerInfo>.Instance.GetUuid;

        // The reply callback is empty; progress is driven only by socket events.
        WebManager.Instance.GAME_REQ_ENTERLOBBY(player_uuid, socketId, delegate (string result) {});
    }

    void Disconnect()
    {
        // The "disconnect" message is emitted only on a live socket, while DisconnectSocket and
        // the unlock always run.
        if (MonoSingleton<MultiGameMgr>.instance.CurSocket != null && MonoSingleton<MultiGameMgr>.instance.CurSocket.IsConnected)
            MonoSingleton<MultiGameMgr>.instance.CurSocket.Emit("disconnect");

        MonoSingleton<MultiGameMgr>.instance.DisconnectSocket();
        MonoSingleton<LockObject>.instance.UnlockAll();
    }
}
