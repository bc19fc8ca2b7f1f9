using System;
using UnityEngine.Advertisements;

/// <summary>
/// Shows rewarded ads: onRewarded runs when the ad was watched to its end, onFailed (may be null)
/// otherwise.
/// </summary>
public class UnityAdsHelper : MonoSingleton<UnityAdsHelper>
{
    const string REWARDED_PLACEMENT = "rewardedVideo";

    public void ShowRewardedAdResult(Action onRewarded, Action onFailed)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = (ShowResult result) =>
        {
            if (result == ShowResult.Finished)
            {
                onRewarded();
            }
            else if (onFailed != null)
            {
                onFailed();
            }
        };
        Advertisement.Show(REWARDED_PLACEMENT, options);
    }
}
