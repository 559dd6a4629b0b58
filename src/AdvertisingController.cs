using System;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos: what one pays now, and showing one.
/// </summary>
public class AdvertisingController : JaldeRexSingleton<AdvertisingController>
{
    public string RewardedVideoPlacement = "rewardedVideo";

    public int RewardedVideoDiamonds = 1;

    /// <summary>The diamonds a rewarded video pays now; 0 when none is ready.</summary>
    public int checkVideoAdAvailable()
    {
        return Advertisement.IsReady(RewardedVideoPlacement) ? RewardedVideoDiamonds : 0;
    }

    /// <summary>Shows a rewarded video; one watched to the end pays its diamonds.</summary>
    public void ShowRewardedVideo(Action<int> OnRewarded)
    {
        int reward = checkVideoAdAvailable();
        if (reward <= 0)
        {
            JaldeRexSingleton<SoundController>.Instance.PlaySound_Wrong();
            return;
        }
        Advertisement.Show(RewardedVideoPlacement, new ShowOptions
        {
            resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                {
                    OnRewarded(reward);
                }
            }
        });
    }
}
