using System;
using System.Collections.Generic;

/// <summary>
/// The AI match's socket-like event source. Like the match server it answers a new connection with
/// "connected", "lobbyIn" and "roomIn", relays each break and emoji as "update" and tells
/// "time_over". Events are queued and raised on a later frame, when AIMultiMgr delivers them.
/// </summary>
public class AISocket
{
    readonly Dictionary<string, List<Action<string>>> handlers = new Dictionary<string, List<Action<string>>>();
    readonly List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();
    bool closed;

    public AISocket(string socketId)
    {
        Raise("connected", "\"" + socketId + "\"");
        Raise("lobbyIn", "{}");
        Raise("roomIn", "{}");
    }

    public void On(string name, Action<string> callback)
    {
        if (!handlers.ContainsKey(name))
            handlers[name] = new List<Action<string>>();
        handlers[name].Add(callback);
    }

    public void Raise(string name, string data)
    {
        if (!closed)
            events.Add(new KeyValuePair<string, string>(name, data));
    }

    /// <summary>
    /// A player's break (value: its MULTI_SCORE) or emoji (value: its name), relayed as "update".
    /// </summary>
    public void Emit(string name, int index, object value)
    {
        var player = new Dictionary<string, object>();
        player["index"] = index;
        player["blockbreak"] = name == "break" && (int)value != (int)MULTI_SCORE.MISS;
        player["allTouchScore"] = name == "break" ? (int)value : (int)MULTI_SCORE.NONE;
        player["emoji"] = name == "emoji" ? value : string.Empty;
        Raise("update", MiniJSON.Json.Serialize(new List<object> { player }));
    }

    /// <summary>No event is queued after this; those already queued are still raised.</summary>
    public void Close()
    {
        closed = true;
    }

    /// <summary>Raises the queued events; false once the socket is closed.</summary>
    public bool Deliver()
    {
        var now = events.ToArray();
        events.Clear();
        foreach (var e in now)
        {
            if (!handlers.ContainsKey(e.Key))
                continue;
            foreach (var callback in handlers[e.Key].ToArray())
                callback(e.Value);
        }
        return !closed;
    }
}
