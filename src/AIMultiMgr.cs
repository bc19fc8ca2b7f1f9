using System;
using System.Collections.Generic;

/// <summary>
/// The AI match, run on the device: its socket-like event source, its room read from the room text
/// of the "room_dummy" bundle, and the play state in which the AI opponent plays the stage.
/// </summary>
public class AIMultiMgr : MonoSingleton<AIMultiMgr>
{
    const string AI_SOCKET_ID = "ai_match";

    AISocket m_socket;
    MultiRoom m_room;
    AIMultiGamePlayState m_playState;

    /// <summary>A new source for each match, connected at once.</summary>
    public AISocket CurSocket
    {
        get
        {
            if (m_socket == null)
                m_socket = new AISocket(AI_SOCKET_ID);
            return m_socket;
        }
    }

    public MultiRoom GetRoom()
    {
        return m_room;
    }

    public void EnterRoom(Dictionary<string, object> room, string sid)
    {
        EndPlayState();
        m_room = new MultiRoom(room);
        MonoSingleton<MultiGameMgr>.instance.EnterRoom(room, sid);

        // The AI match's stage runs in its own play state beside InGameManager's states (which
        // StartGame replaces), so the AI opponent keeps updating until the room is left.
        m_playState = new AIMultiGamePlayState();
        m_playState.SetInterface(SingletonGameObject<InGameManager>.Instance);
        SingletonGameObject<InGameManager>.Instance.ChangeFlow(m_playState, FLOW_STATE.Enter);
    }

    public void JsonToPlayer(Dictionary<string, object> data, string sid)
    {
        if (m_room == null || data == null || !data.ContainsKey("index"))
            return;

        int index = Convert.ToInt32(data["index"]);
        if (m_room.objDic.ContainsKey(index))
            m_room.objDic[index].Apply(data);
    }

    public EMOJI_IDX StringToEmoji(string emoji)
    {
        EMOJI_IDX idx;
        if (Enum.TryParse(emoji, out idx) && Enum.IsDefined(typeof(EMOJI_IDX), idx))
            return idx;
        return EMOJI_IDX.EMOJI_UNKNOWN;
    }

    /// <summary>A player's break or emoji, sent while the match's source is open.</summary>
    public void Emit(string name, int index, object value)
    {
        if (m_socket != null)
            m_socket.Emit(name, index, value);
    }

    /// <summary>The match time has run out: "time_over" is the source's last event.</summary>
    public void TimeOver()
    {
        CurSocket.Raise("time_over", "{}");
        m_socket.Close();
    }

    /// <summary>Ends the match: the AI opponent stops and the next match gets a new source.</summary>
    public void LeaveRoom()
    {
        EndPlayState();
        m_room = null;
        m_socket = null;
    }

    void EndPlayState()
    {
        if (m_playState != null)
            SingletonGameObject<InGameManager>.Instance.ChangeFlow(m_playState, FLOW_STATE.Exit);
        m_playState = null;
    }

    void Update()
    {
        AISocket socket = m_socket;
        if (socket != null && !socket.Deliver() && m_socket == socket)
            m_socket = null;
    }
}
