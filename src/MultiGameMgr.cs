using System.Collections.Generic;

/// <summary>
/// The match between two players: the socket and its state, the room with both players, their block
/// sets, this player's index and the other's uid. Breaks and emoji go out through the socket (the AI
/// match's through AIMultiMgr's source), and the "update"s that come back are applied to the stage.
/// </summary>
public class MultiGameMgr : MonoSingleton<MultiGameMgr>
{
    MULTI_GAME_STATE m_state = MULTI_GAME_STATE.DISCONNECT;
    socket.io.Socket m_socket;
    MultiRoom m_room;
    int m_myIdx = 1;

    public MULTI_GAME_TYPE GAMETYPE { get; set; }

    public MULTI_GAME_STATE CurMultiState
    {
        get { return m_state; }
    }

    public socket.io.Socket CurSocket
    {
        get { return m_socket; }
        set { m_socket = value; }
    }

    public int GetMyPlayerIDX
    {
        get { return m_myIdx; }
    }

    public int GetPlayer1Block
    {
        get { return m_room == null ? 0 : m_room.blockId1; }
    }

    public int GetPlayer2Block
    {
        get { return m_room == null ? 0 : m_room.blockId2; }
    }

    public ulong GetFriendUID
    {
        get
        {
            MultiPlayer friend = GetPlayer(3 - m_myIdx);
            return friend == null ? 0 : friend.uid;
        }
    }

    public void SetMultiState(MULTI_GAME_STATE state)
    {
        m_state = state;
    }

    /// <summary>
    /// Takes the room; this player is the one with the given socket id. An online match starts its
    /// stage here; the AI match's stage is started by AIMultiMgr.
    /// </summary>
    public void EnterRoom(Dictionary<string, object> room, string sid)
    {
        m_room = new MultiRoom(room);
        m_myIdx = 1;
        foreach (MultiPlayer player in m_room.objDic.Values)
        {
            if (player.sid == sid)
                m_myIdx = player.Index;
            if (!string.IsNullOrEmpty(player.name))
                QuestManager.GetInstance().dicProfileName[player.uid.ToString()] = player.name;
        }
        SingletonGameObject<InGameManager>.Instance.SetGameMode(GAME_MODE.MULTI);
        if (GAMETYPE == MULTI_GAME_TYPE.AI_MATCH)
            return;

        SetMultiState(MULTI_GAME_STATE.START_GAME);
        MusicScoreData score = MonoSingleton<MusicScoreMgr>.instance.GetScore(m_room.musicId);
        SelectScoreUI.instance.SetCurScore(score);
        SingletonGameObject<InGameManager>.Instance.StartGame(score.FILENAME);
        MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.INGAME);
        SingletonGameObject<InGameManager>.Instance.CurStageLastTime = m_room.gameTime;
        SingletonGameObject<InGameManager>.Instance.StageTime = m_room.gameTime;
        ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame").Show();
    }

    /// <summary>
    /// One player's "update": its break or miss goes to the stage, the other's emoji to the screen.
    /// </summary>
    public void JsonToPlayer(Dictionary<string, object> data, string sid)
    {
        if (m_room == null || data == null || !data.ContainsKey("index"))
            return;
        MultiPlayer player = GetPlayer(System.Convert.ToInt32(data["index"]));
        if (player == null)
            return;
        player.Apply(data);

        if (player.allTouchScore != (int)MULTI_SCORE.NONE)
        {
            SingletonGameObject<InGameManager>.Instance.ReceiveBreakBlock((MULTI_SCORE)player.allTouchScore, player.Index);
            if (player.allTouchScore == (int)MULTI_SCORE.MISS && player.Index != m_myIdx)
                SingletonGameObject<InGameManager>.Instance.MissMultiBlock(string.Format("{0} missed block!", QuestManager.GetInstance().GetProfileName(player.uid.ToString())));
            player.AfterBreakReset();
        }

        if (!string.IsNullOrEmpty(player.emoji) && player.Index != m_myIdx)
            ShowUI.InstantiateUI<MultiGameUI>("UI_MultiGame").AddEmoji(MonoSingleton<AIMultiMgr>.instance.StringToEmoji(player.emoji));
        player.emoji = string.Empty;
    }

    public void BreakBlockByPlayer(MULTI_SCORE score)
    {
        Send("break", m_myIdx, (int)score);
    }

    public void BreakBlockByAIPlayer(MULTI_SCORE score)
    {
        Send("break", 3 - m_myIdx, (int)score);
    }

    public void SendEmoji(string emoji)
    {
        Send("emoji", m_myIdx, emoji);
    }

    /// <summary>
    /// After the application was paused: a match whose socket has dropped meanwhile is lost.
    /// </summary>
    public void CheckConnect()
    {
        if (GAMETYPE == MULTI_GAME_TYPE.MULTI_MATCH && m_state == MULTI_GAME_STATE.START_GAME && (m_socket == null || !m_socket.IsConnected))
        {
            SetMultiState(MULTI_GAME_STATE.DISCONNECT);
            MonoSingleton<GameSceneChanger>.instance.ChangeState(CheckUISceneState.MULTIGAME_FAILED);
        }
    }

    /// <summary>Ends the match: the socket is closed (the AI match's room left).</summary>
    public void DisconnectSocket()
    {
        if (m_socket != null)
            m_socket.Close();
        m_socket = null;
        SetMultiState(MULTI_GAME_STATE.DISCONNECT);
        if (GAMETYPE == MULTI_GAME_TYPE.AI_MATCH)
            MonoSingleton<AIMultiMgr>.instance.LeaveRoom();
    }

    MultiPlayer GetPlayer(int index)
    {
        if (m_room == null || !m_room.objDic.ContainsKey(index))
            return null;
        return m_room.objDic[index];
    }

    void Send(string name, int index, object value)
    {
        if (GAMETYPE == MULTI_GAME_TYPE.AI_MATCH)
            MonoSingleton<AIMultiMgr>.instance.Emit(name, index, value);
        else if (m_socket != null)
            m_socket.Emit(name, value);
    }
}
