using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads: watching one to the end continues the run for free.
/// </summary>
public class AdsScript : MonoBehaviour
{
    public static AdsScript instance;
    public string placementId = "rewardedVideo";

    void Awake()
    {
        instance = this;
    }

    public bool IsVideoAvailable()
    {
        return Advertisement.IsReady(placementId);
    }

    public bool PlayVideoAds()
    {
        if (!IsVideoAvailable())
            return false;

        Advertisement.Show(placementId);
        // Show returns once the ad has closed. The run goes on a moment later, once
        // ContinueMenu.OnWatchAd has marked the ad as watched.
        Invoke("AdWatched", 0.1f);
        return true;
    }

    void AdWatched()
    {
        GameManager.Game.continueMenu.OnContinue();
    }
}
