// Stand-in for the ad service (UnityEngine.Advertisements): an ad plays to its end at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options)
        {
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
