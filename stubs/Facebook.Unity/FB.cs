// Stand-in for the Facebook SDK for Unity (Facebook.Unity): one local identity, named by the setting
// FACEBOOK_USER, a JSON object {"id", "first_name", "last_name", "picture" (an image file, optional),
// "friends": [{"id", "first_name", "last_name"}]}. Logging in signs that identity in (or is cancelled
// when the setting is empty); FB.API answers the graph paths the game asks from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        static JsonObject User
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("FACEBOOK_USER");
                return string.IsNullOrEmpty(s) ? null : JsonNode.Parse(s) as JsonObject;
            }
        }

        /// <summary>
        /// Sets IsInitialized and calls onInitComplete at once, and never calls onHideUnity. The
        /// Facebook SDK initializes asynchronously and calls onHideUnity when its screens cover the
        /// game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Shows no login dialog and grants every permission asked for, unlike the SDK, which shows
        /// one. An unset FACEBOOK_USER gives a cancelled result.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            JsonObject user = User;
            IsLoggedIn = user != null;
            if (user == null) { callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }); return; }
            var raw = new JsonObject
            {
                ["user_id"] = (string)user["id"],
                ["user_name"] = (string)user["first_name"] + " " + (string)user["last_name"],
                ["granted_permissions"] = string.Join(",", permissions),
            };
            callback(new Result { RawResult = raw.ToJsonString() });
        }

        public static void LogOut() { IsLoggedIn = false; }

        /// <summary>"me/?fields=...", "me/picture?..." (the picture file as Texture), "/me/friends?..." and "/me/invitable_friends" (the same friends).</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            JsonObject user = User;
            if (!IsLoggedIn || user == null) { callback(new Result { Error = "not logged in" }); return; }
            string path = query.TrimStart('/').Split('?')[0].TrimEnd('/');
            var result = new Result();
            if (path == "me")
                result.RawResult = new JsonObject { ["id"] = (string)user["id"], ["first_name"] = (string)user["first_name"], ["last_name"] = (string)user["last_name"] }.ToJsonString();
            else if (path == "me/friends" || path == "me/invitable_friends")
                result.RawResult = new JsonObject { ["data"] = (user["friends"] ?? new JsonArray()).DeepClone() }.ToJsonString();
            else if (path == "me/picture" && user["picture"] != null && File.Exists((string)user["picture"]))
            {
                result.Texture = new Texture2D(64, 64);
                result.Texture.LoadImage(File.ReadAllBytes((string)user["picture"]));
                result.RawResult = "{}";
            }
            else
                result.Error = "unknown graph path " + query;
            callback(result);
        }

        /// <summary>
        /// Opens no dialog and ignores to, filters, excludeIds, maxRecipients, data and title; the
        /// SDK shows a request dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            callback?.Invoke(IsLoggedIn ? new Result { RawResult = new JsonObject { ["request"] = message }.ToJsonString() } : new Result { Error = "not logged in" });
        }
    }
}
