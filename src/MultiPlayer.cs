using System;
using System.Collections.Generic;

/// <summary>
/// One player of a match room, as "roomIn" and "update" describe it: index 1 or 2, uid, socket id, name,
/// and the last thing it did (a break with its accuracy, a miss, an emoji) until that is handled.
/// </summary>
public class MultiPlayer
{
    public int Index;
    public ulong uid;
    public string sid = string.Empty;
    public string name = string.Empty;
    public bool blockbreak;
    public int allTouchScore = (int)MULTI_SCORE.NONE;
    public string emoji = string.Empty;

    public MultiPlayer(int index, Dictionary<string, object> data)
    {
        Index = index;
        Apply(data);
    }

    /// <summary>Takes the fields that the data holds; the others keep their values.</summary>
    public void Apply(Dictionary<string, object> data)
    {
        if (data == null)
            return;
        if (data.ContainsKey("index"))
            Index = Convert.ToInt32(data["index"]);
        if (data.ContainsKey("uid"))
            uid = Convert.ToUInt64(data["uid"]);
        if (data.ContainsKey("sid"))
            sid = data["sid"].ToString();
        if (data.ContainsKey("name"))
            name = data["name"] as string ?? string.Empty;
        if (data.ContainsKey("blockbreak"))
            blockbreak = Convert.ToBoolean(data["blockbreak"]);
        if (data.ContainsKey("allTouchScore"))
            allTouchScore = Convert.ToInt32(data["allTouchScore"]);
        if (data.ContainsKey("emoji"))
            emoji = data["emoji"] as string ?? string.Empty;
    }

    /// <summary>The break (or miss) has been handled.</summary>
    public void AfterBreakReset()
    {
        blockbreak = false;
        allTouchScore = (int)MULTI_SCORE.NONE;
    }
}
