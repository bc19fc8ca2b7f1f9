using System;
using System.Collections.Generic;

/// <summary>
/// A match room from "roomIn": the song, the match time, each player's block set and the players by
/// index. The AI match's room text also sets how the AI opponent plays.
/// </summary>
public class MultiRoom
{
    public int musicId;
    public float gameTime;
    public bool reconnect;
    public int blockId1;
    public int blockId2;
    public Dictionary<int, MultiPlayer> objDic = new Dictionary<int, MultiPlayer>();

    /// <summary>Seconds the AI opponent takes for one of its blocks, and its chance to miss.</summary>
    public float aiDelay = 1f;
    public float aiMiss;
    public List<object> aiEmoji = new List<object>();

    public MultiRoom(Dictionary<string, object> room)
    {
        musicId = Convert.ToInt32(room["musicId"]);
        gameTime = Convert.ToSingle(room["gameTime"]);
        reconnect = room.ContainsKey("reconnect") && Convert.ToBoolean(room["reconnect"]);
        blockId1 = room.ContainsKey("blockId1") ? Convert.ToInt32(room["blockId1"]) : 0;
        blockId2 = room.ContainsKey("blockId2") ? Convert.ToInt32(room["blockId2"]) : 0;
        for (int idx = 1; idx <= 2; idx++)
        {
            if (room.ContainsKey("player" + idx))
                objDic[idx] = new MultiPlayer(idx, room["player" + idx] as Dictionary<string, object>);
        }
        if (room.ContainsKey("aiDelay"))
            aiDelay = Convert.ToSingle(room["aiDelay"]);
        if (room.ContainsKey("aiMiss"))
            aiMiss = Convert.ToSingle(room["aiMiss"]);
        if (room.ContainsKey("aiEmoji"))
            aiEmoji = room["aiEmoji"] as List<object>;
    }
}
