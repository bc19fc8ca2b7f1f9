// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): one registration token, generated when
// the program starts, is handed to each TokenReceived handler a second after it is added (the time
// the service takes to answer); no message ever arrives.
using System;
using System.Collections;
using UnityEngine;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    public sealed class FirebaseMessage
    {
        public string From { get; internal set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    public static class FirebaseMessaging
    {
        static readonly string s_Token = Guid.NewGuid().ToString("N");

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                var go = new GameObject("FirebaseMessaging");
                UnityEngine.Object.DontDestroyOnLoad(go);
                go.AddComponent<TokenDelivery>().StartCoroutine(Deliver(go, value));
            }
            remove { }
        }

        static IEnumerator Deliver(GameObject go, EventHandler<TokenReceivedEventArgs> handler)
        {
            yield return new WaitForSeconds(1f);
            UnityEngine.Object.Destroy(go);
            handler(null, new TokenReceivedEventArgs { Token = s_Token });
        }

        sealed class TokenDelivery : MonoBehaviour { }
    }
}
