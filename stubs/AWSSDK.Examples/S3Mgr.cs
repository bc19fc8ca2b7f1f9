// Stand-in for the AWS SDK's S3 sample (AWSSDK.Examples.S3Mgr): an upload is a PUT of the object to
// the image store of the server stand-in (http://storage.example/<key>, see EXAMPLE_HOSTS_URL).
using System;
using System.IO;
using UnityEngine;

namespace AWSSDK.Examples
{
    public class S3Mgr
    {
        public const string BucketUrl = "http://storage.example/";
        public static readonly S3Mgr instance = new S3Mgr();

        /// <summary>Uploads the data under key; onDone runs when the store took it.</summary>
        public void PostObject(string key, Stream data, Action onDone)
        {
            var bytes = new MemoryStream();
            data.CopyTo(bytes);
            Web.Response r = Web.Send(BucketUrl + key, "PUT", bytes.ToArray(), "application/octet-stream", null);
            if (r.error != null) { Debug.LogWarning("S3 upload of " + key + ": " + r.error); return; }
            onDone?.Invoke();
        }
    }
}
