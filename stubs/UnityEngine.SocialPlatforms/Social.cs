// Stand-in for Unity's Social API (Game Center): there is no Game Center on this machine, so the
// local user never authenticates.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated => false;
            public string id => "0";
            public string userName => "";
            public void Authenticate(Action<bool> callback) { callback(false); }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
