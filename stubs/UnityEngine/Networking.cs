// Stand-in for UnityEngine.Networking: UnityWebRequest and the asset bundle download handler, over Web.Send.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        internal virtual void Received(UnityWebRequest req) { }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly Hash128 m_Hash;
        readonly bool m_UseCache;
        AssetBundle m_Bundle;
        /// <summary>
        /// The crc is ignored here, and also in the hash overload below, while Unity checks a
        /// nonzero crc against the downloaded bundle.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { m_Hash = hash; m_UseCache = true; }
        internal override void Received(UnityWebRequest req)
        {
            if (req.error != null) return;
            if (m_UseCache) Caching.Write(req.url, m_Hash, text);
            m_Bundle = AssetBundle.FromText(Path.GetFileName(new Uri(Web.Resolve(req.url)).AbsolutePath), text);
            if (m_Bundle == null) req.error = "not an AssetBundle: " + req.url;
        }
        internal bool TryCache(UnityWebRequest req)
        {
            if (!m_UseCache) return false;
            string cached = Caching.Read(req.url, m_Hash);
            if (cached == null) return false;
            m_Data = Encoding.UTF8.GetBytes(cached);
            m_Bundle = AssetBundle.FromText(Path.GetFileName(new Uri(Web.Resolve(req.url)).AbsolutePath), cached);
            return true;
        }
        public AssetBundle assetBundle => m_Bundle;
        public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.m_Bundle; }
    }

    public class UploadHandlerRaw : IDisposable
    {
        internal readonly byte[] m_Data;
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation, System.Collections.IEnumerator
    {
        public UnityWebRequest webRequest { get; internal set; }
        object System.Collections.IEnumerator.Current => null;
        bool System.Collections.IEnumerator.MoveNext() => !isDone;
        void System.Collections.IEnumerator.Reset() { }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public UploadHandlerRaw uploadHandler { get; set; }
        public string error { get; internal set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public Result result { get; private set; } = Result.InProgress;
        public float downloadProgress => isDone ? 1f : 0f;
        /// <summary>
        /// The timeout is stored but never read, so every request uses the 15-second limit of the
        /// shared client in Web; Unity aborts after a nonzero timeout in seconds and applies no
        /// limit at 0.
        /// </summary>
        public int timeout { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET"); }
        public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, "POST") { uploadHandler = new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" } }; }
        public static UnityWebRequest Post(string url, string data) { return new UnityWebRequest(url, "POST") { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data)) { contentType = "application/x-www-form-urlencoded" } }; }
        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        /// <summary>
        /// This always returns null, whatever the response held, while Unity returns the value of
        /// the named response header.
        /// </summary>
        public string GetResponseHeader(string name) { return null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (downloadHandler is DownloadHandlerAssetBundle ab && ab.TryCache(this))
            {
                responseCode = 200; result = Result.Success;
            }
            else
            {
                var r = Web.Send(url, method, uploadHandler?.m_Data, uploadHandler?.contentType, m_Headers);
                responseCode = r.code;
                error = r.error;
                result = r.error == null ? Result.Success : r.code > 0 ? Result.ProtocolError : Result.ConnectionError;
                downloadHandler.m_Data = r.body ?? new byte[0];
                downloadHandler.Received(this);
                if (error != null && result == Result.Success) result = Result.DataProcessingError;
            }
            downloadHandler.isDone = true;
            isDone = true;
            op.Complete();
            return op;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        public void Dispose() { }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle(uri, crc) }; }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc) }; }
    }
}
