/*
 * Each public request method only names its endpoint and lists its arguments as alternating key
 * and value. Send turns these into a JSON body and starts the Post coroutine on the single
 * WebManager object, which Instance makes on first use and keeps across scene loads. Post waits
 * for the answer and hands its text to the caller's callback. Any text that does not open with a
 * brace is replaced by a NO_ANSWER error object first. Callers read the text with HasError, which
 * GAME_REQ_CHECK_SERVER also uses itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game server's HTTP API. Each GAME_REQ_X call is one POST to SERVER_URL + "GAME_REQ_X" whose
/// JSON body holds the call's arguments under their parameter names; the server answers
/// {"result": ...} or {"error": {"code": n}} and the callback gets that text on a later frame.
/// A request that gets no JSON answer calls back with the error code NO_ANSWER.
/// </summary>
public class WebManager : MonoBehaviour
{
    public const string SERVER_URL = "http://game-server.example:3000/";
    /// <summary>
    /// HasError also gives this code for text that is not a JSON object. It is distinct from the 0
    /// that HasError leaves when an answer carries no error code.
    /// </summary>
    public const int NO_ANSWER = -1;

    static WebManager s_instance;

    /// <summary>
    /// Only this getter assigns s_instance, so the first access builds a new GameObject holding the
    /// component. DontDestroyOnLoad keeps that object, and the coroutines running on it, alive
    /// across scene changes.
    /// </summary>
    public static WebManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("WebManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<WebManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// args must alternate a string key and its value. A key that is not a string throws
    /// InvalidCastException. A trailing unpaired item is dropped, because the loop needs i + 1 in
    /// range. A repeated key keeps its last value. For ("uuid", 7UL, "token", "t") the body is
    /// {"uuid":7,"token":"t"}; with no args it is {}.
    /// </summary>
    void Send(string name, WebPacketProtocolClient.CallBackSuccess callback, params object[] args)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            body[(string)args[i]] = args[i + 1];
        }
        Debug.Log("WebManager " + name);
        // The request runs as a coroutine on this component, so Send returns at once and the
        // callback fires on a later frame. Destroying this object stops any requests still
        // pending.
        StartCoroutine(Post(name, MiniJSON.Json.Serialize(body), callback));
    }

    IEnumerator Post(string name, string json, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        // WWW sends a POST because post data is given; the header marks the body as JSON.
        WWW www = new WWW(SERVER_URL + name, Encoding.UTF8.GetBytes(json), headers);
        yield return www;
        string text = www.text;
        // A failed connection gives empty text and an error page gives text that is not JSON. Both
        // become {"error":{"code":-1}}, so every callback can run HasError on what it receives. A
        // body that starts with a brace is passed on unchanged, even under an HTTP error status,
        // and is then told apart only by its contents.
        if (!text.TrimStart().StartsWith("{"))
        {
            Debug.LogWarning(name + ": " + www.error);
            text = "{\"error\":{\"code\":" + NO_ANSWER + "}}";
        }
        // A null callback is allowed; the request is still sent and its answer is dropped.
        if (callback != null)
        {
            callback(text);
        }
    }

    /// <summary>
    /// Returns true whenever the root lacks a "result" key. err holds error.code when one is given,
    /// else 0. Text that is not a JSON object gives true with NO_ANSWER. So {"result":1} gives
    /// false and 0; {"error":{"code":3}} gives true and 3; {} gives true and 0; and
    /// {"result":1,"error":{"code":2}} gives false yet sets err to 2.
    /// </summary>
    public bool HasError(string json, out int err)
    {
        err = 0;
        Dictionary<string, object> root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        if (root == null)
        {
            err = NO_ANSWER;
            return true;
        }
        Dictionary<string, object> error = root.ContainsKey("error") ? root["error"] as Dictionary<string, object> : null;
        if (error != null && error.ContainsKey("code"))
        {
            // MiniJSON reads numbers as long or double. Convert.ToInt32 narrows either, rounding a
            // double such as 2.5 to the even 2.
            err = Convert.ToInt32(error["code"]);
        }
        return !root.ContainsKey("result");
    }

    // ---- account --------------------------------------------------------------------------------

    public void GAME_REQ_CHECK_SERVER(Action success, Action failure)
    {
        // Both actions are invoked without a null check, so both must be given. Any answer without
        // a "result" key, NO_ANSWER included, counts as failure.
        Send("GAME_REQ_CHECK_SERVER", delegate(string result)
        {
            int err;
            if (HasError(result, out err))
            {
                failure();
            }
            else
            {
                success();
            }
        });
    }

    public void GAME_REQ_GUESTCHECK(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GUESTCHECK", callback, "uuid", uuid);
    }

    public void GAME_REQ_LOGINUSER(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_LOGINUSER", callback, "uuid", uuid);
    }

    public void GAME_REQ_CREATEUSER(int guid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // The id goes under the key "guid", not "uuid" as in the other account calls.
        Send("GAME_REQ_CREATEUSER", callback, "guid", guid);
    }

    public void GAME_REQ_CONNECTSOCIAL(ulong uuid, string social_type, string social_id, string social_name, bool connect_force, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // The bool connect_force is written as JSON true or false; the four other values go as a
        // number and three strings.
        Send("GAME_REQ_CONNECTSOCIAL", callback, "uuid", uuid, "social_type", social_type, "social_id", social_id, "social_name", social_name, "connect_force", connect_force);
    }

    public void GAME_REQ_LOGINSOCIAL(string social_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_LOGINSOCIAL", callback, "social_id", social_id);
    }

    public void GAME_REQ_REGISTER_FIREBASE_TOKEN(ulong uuid, string token, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_REGISTER_FIREBASE_TOKEN", callback, "uuid", uuid, "token", token);
    }

    public void GAME_REQ_UPDATEUSER(Dictionary<string, object> user, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // The dictionary is nested as a JSON object under "user". MiniJSON writes numbers,
        // strings, bools, lists and dictionaries as such, and any other value as its ToString
        // text.
        Send("GAME_REQ_UPDATEUSER", callback, "user", user);
    }

    public void GAME_REQ_GETUSER(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETUSER", callback, "uuid", uuid);
    }

    public void GAME_REQ_ADDPHOTO(ulong uuid, string profile_image, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADDPHOTO", callback, "uuid", uuid, "profile_image", profile_image);
    }

    public void GAME_REQ_ADDSOCIALNAME(ulong uuid, string social_name, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADDSOCIALNAME", callback, "uuid", uuid, "social_name", social_name);
    }

    // ---- saved data -----------------------------------------------------------------------------

    public void GAME_REQ_GETSCORE(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETSCORE", callback, "uuid", uuid);
    }

    public void GAME_REQ_GET_BLOCKS(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_BLOCKS", callback, "uuid", uuid);
    }

    public void GAME_REQ_GETTILE(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETTILE", callback, "uuid", uuid);
    }

    public void GAME_REQ_TILE_UPDATE(ulong uuid, string tile_info, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // tile_info is a string, so the server receives one quoted JSON string. If it holds JSON
        // text, that text arrives escaped inside the string rather than as a nested object.
        Send("GAME_REQ_TILE_UPDATE", callback, "uuid", uuid, "tile_info", tile_info);
    }

    public void GAME_REQ_BLOCK_UPDATE(ulong uuid, string block_info, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // block_info travels the same way as tile_info above: as one escaped string.
        Send("GAME_REQ_BLOCK_UPDATE", callback, "uuid", uuid, "block_info", block_info);
    }

    // ---- friends and mail -----------------------------------------------------------------------

    public void GAME_REQ_GETFRIENDS(ulong uuid, string social_ids, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETFRIENDS", callback, "uuid", uuid, "social_ids", social_ids);
    }

    public void GAME_REQ_GET_FRIEND_BY_UID(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_FRIEND_BY_UID", callback, "uuid", uuid);
    }

    public void GAME_REQ_GET_REQUEST_LIST(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_REQUEST_LIST", callback, "uuid", uuid);
    }

    public void GAME_REQ_GETMAIL(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETMAIL", callback, "uuid", uuid);
    }

    public void GAME_REQ_GET_FRIEND_BY_NAME(string social_name, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_FRIEND_BY_NAME", callback, "social_name", social_name);
    }

    public void GAME_REQ_SEND_FRIEND_REQUEST(ulong from_uuid, ulong to_uuid, string from_name, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_SEND_FRIEND_REQUEST", callback, "from_uuid", from_uuid, "to_uuid", to_uuid, "from_name", from_name);
    }

    public void GAME_REQ_SENDHEART(ulong from_uuid, ulong to_uuid, string profile_image, string profile_name, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_SENDHEART", callback, "from_uuid", from_uuid, "to_uuid", to_uuid, "profile_image", profile_image, "profile_name", profile_name);
    }

    public void GAME_REQ_SENDMAIL(ulong from_uuid, ulong to_uuid, string mail_contents, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_SENDMAIL", callback, "from_uuid", from_uuid, "to_uuid", to_uuid, "mail_contents", mail_contents);
    }

    public void GAME_REQ_RECEIVE_MAIL(string post_uid, ulong from_uuid, ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // post_uid is sent as a JSON string, while both user ids go as numbers.
        Send("GAME_REQ_RECEIVE_MAIL", callback, "post_uid", post_uid, "from_uuid", from_uuid, "uuid", uuid);
    }

    public void GAME_REQ_CHECK_SEND_MAIL(ulong uuid, ulong friend_uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_CHECK_SEND_MAIL", callback, "uuid", uuid, "friend_uuid", friend_uuid);
    }

    // ---- play and rank --------------------------------------------------------------------------

    public void GAME_REQ_START_GAME(ulong uuid, int song_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_START_GAME", callback, "uuid", uuid, "song_id", song_id);
    }

    public void GAME_REQ_ADDSCORE(ulong uuid, int song_id, long score, byte mission_clear, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // mission_clear is a byte, so it is sent as a JSON number, not a bool; score goes as a
        // long number.
        Send("GAME_REQ_ADDSCORE", callback, "uuid", uuid, "song_id", song_id, "score", score, "mission_clear", mission_clear);
    }

    public void GAME_REQ_ADDSCOREREDIS(ulong uuid, int song_id, long score, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADDSCOREREDIS", callback, "uuid", uuid, "song_id", song_id, "score", score);
    }

    public void GAME_REQ_GETRANK(int song_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GETRANK", callback, "song_id", song_id);
    }

    public void GAME_REQ_GetFriendRanking(int song_id, string uuids, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GetFriendRanking", callback, "song_id", song_id, "uuids", uuids);
    }

    public void GAME_REQ_GET_MY_RANK(int song_id, string uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // uuid is a string here, so it is sent as a JSON string rather than the number that the
        // ulong calls send. GAME_REQ_GET_MY_LAPTIME_RANK below does the same.
        Send("GAME_REQ_GET_MY_RANK", callback, "song_id", song_id, "uuid", uuid);
    }

    // ---- time attack: song_id is the song's id plus 10000000, but in ADD_TIME ---------------------

    public void GAME_REQ_GET_MY_LAPTIME_RANK(int song_id, string uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_MY_LAPTIME_RANK", callback, "song_id", song_id, "uuid", uuid);
    }

    public void GAME_REQ_GET_LAPTIME(int song_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_GET_LAPTIME", callback, "song_id", song_id);
    }

    public void GAME_REQ_ADD_TIME(ulong uuid, int song_id, long time, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADD_TIME", callback, "uuid", uuid, "song_id", song_id, "time", time);
    }

    public void GAME_REQ_ADD_TIME_REDIS(ulong uuid, int song_id, long time, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADD_TIME_REDIS", callback, "uuid", uuid, "song_id", song_id, "time", time);
    }

    public void GAME_REQ_ADD_LAPTIME(int song_id, ulong uuid, long time, string lap_time, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // song_id comes before uuid here, unlike the other time calls. lap_time is text and time
        // is a long number.
        Send("GAME_REQ_ADD_LAPTIME", callback, "song_id", song_id, "uuid", uuid, "time", time, "lap_time", lap_time);
    }

    // ---- lobby ----------------------------------------------------------------------------------

    public void GAME_REQ_ENTERLOBBY(ulong uuid, string socket_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ENTERLOBBY", callback, "uuid", uuid, "socket_id", socket_id);
    }

    public void GAME_REQ_ENTER_FRIEND_LOBBY(ulong uuid, string socket_id, ulong opponent_uuid, int block_id, int game_type, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // Besides the lobby entry's uuid and socket_id, this sends the opponent's uuid, a block id
        // and a game type, all as numbers.
        Send("GAME_REQ_ENTER_FRIEND_LOBBY", callback, "uuid", uuid, "socket_id", socket_id, "opponent_uuid", opponent_uuid, "block_id", block_id, "game_type", game_type);
    }

    // ---- shop -----------------------------------------------------------------------------------

    public void GAME_REQ_BUY_SHOP(ulong uuid, int shop_id, WebPacketProtocolClient.CallBackSuccess callback)
    {
        // Only the uuid and shop_id are sent; no price or item effect is part of the request.
        Send("GAME_REQ_BUY_SHOP", callback, "uuid", uuid, "shop_id", shop_id);
    }

    public void GAME_REQ_ADS_COMPLETE(ulong uuid, WebPacketProtocolClient.CallBackSuccess callback)
    {
        Send("GAME_REQ_ADS_COMPLETE", callback, "uuid", uuid);
    }
}
