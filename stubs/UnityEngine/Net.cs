// Stand-in for the Unity engine's web access (WWW, UnityWebRequest). Requests run to their end when
// they are sent. A URL whose host ends in ".example" goes to the address in the setting
// EXAMPLE_HOSTS_URL (default http://127.0.0.1:3000), https as http, path and query kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Web
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public static string BaseUrl
        {
            get { string s = Environment.GetEnvironmentVariable("EXAMPLE_HOSTS_URL"); return string.IsNullOrEmpty(s) ? "http://127.0.0.1:3000" : s.TrimEnd('/'); }
        }

        /// <summary>The address a request really goes to.</summary>
        public static string Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            if ((u.Scheme == "http" || u.Scheme == "https") && u.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                return BaseUrl + u.PathAndQuery;
            return url;
        }

        public struct Response { public byte[] body; public string error; public long code; public Dictionary<string, string> headers; }

        /// <summary>One request, run to its end: GET when body is null, else POST.</summary>
        public static Response Send(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            var r = new Response { headers = new Dictionary<string, string>() };
            try
            {
                if (url.StartsWith("file://"))
                {
                    string path = new Uri(url).LocalPath;
                    if (!File.Exists(path)) { r.error = "Cannot open file " + path; r.code = 404; return r; }
                    r.body = File.ReadAllBytes(path); r.code = 200; return r;
                }
                if (!url.StartsWith("http://") && !url.StartsWith("https://")) { r.error = "Cannot connect to destination host"; return r; }
                var msg = new HttpRequestMessage(new HttpMethod(method ?? (body == null ? "GET" : "POST")), Resolve(url));
                if (body != null) { msg.Content = new ByteArrayContent(body); msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded"); }
                if (headers != null) foreach (var h in headers) if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = s_Client.Send(msg);
                r.code = (long)resp.StatusCode;
                r.body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                foreach (var h in resp.Headers) r.headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                if (!resp.IsSuccessStatusCode) r.error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is IOException || e is UriFormatException)
            {
                r.error = "Cannot connect to destination host";
            }
            return r;
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string field, string value) { m_Fields.Add(new KeyValuePair<string, string>(field, value)); }
        public void AddField(string field, int value) { AddField(field, value.ToString()); }
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in m_Fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? "")); }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] m_Bytes;
        AssetBundle m_Bundle;
        bool m_BundleMade;
        public string url { get; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : 0f;
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public override bool keepWaiting => !isDone;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Finish(Web.Send(url, null, postData, null, headers));
        }
        WWW(string url, Hash128 hash)
        {
            this.url = url;
            string cached = Caching.Read(url, hash);
            if (cached != null) { m_Bytes = Encoding.UTF8.GetBytes(cached); isDone = true; return; }
            Finish(Web.Send(url, null, null, null, null));
            if (error == null)
            {
                if (!System.Text.Json.JsonDocument.Parse(text).RootElement.ValueKind.Equals(System.Text.Json.JsonValueKind.Object)) error = "not an AssetBundle: " + url;
                else Caching.Write(url, hash, text);
            }
        }
        void Finish(Web.Response r) { m_Bytes = r.body ?? new byte[0]; error = r.error; responseHeaders = r.headers; isDone = true; }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, hash); }
        /// <summary>
        /// The crc argument is ignored here, whereas Unity checks a nonzero crc against the
        /// downloaded bundle and fails the load on a mismatch.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url, hash); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0) { return new WWW(url, new Hash128(version.ToString())); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

        public byte[] bytes => m_Bytes;
        public string text => m_Bytes == null ? "" : Encoding.UTF8.GetString(m_Bytes);
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_BundleMade && error == null) { m_BundleMade = true; m_Bundle = AssetBundle.FromText(Path.GetFileName(new Uri(Web.Resolve(url)).AbsolutePath), text); }
                return m_Bundle;
            }
        }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(m_Bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(m_Bytes); }
        /// <summary>
        /// Dispose does nothing here, while in Unity it aborts a download that is still running and
        /// frees the request's data.
        /// </summary>
        public void Dispose() { }
    }
}
