// Stand-in for the ad network SDK behind the game's ad calls: always initialised; rewarded videos
// and interstitials "play" at once and call back straight away. Tests may make ads unavailable or
// make them fail or be skipped. Nothing is shown; each show prints one line.
using System;
using UnityEngine;

public static class AdManager
{
    /// <summary>How a rewarded video (or an interstitial) ends.</summary>
    public enum VideoOutcome { Completed, Failed, Skipped }

    /// <summary>Whether the network has ads to show. Tests set it to false.</summary>
    public static bool Available = true;

    /// <summary>How each shown ad ends. Tests set Failed or Skipped.</summary>
    public static VideoOutcome Outcome = VideoOutcome.Completed;

    /// <summary>Whether the banner is up.</summary>
    public static bool BannerShown { get; private set; }

    /// <summary>Rewarded videos that played (completed or skipped).</summary>
    public static int VideosShown { get; private set; }

    /// <summary>Interstitials that were shown.</summary>
    public static int InterstitialsShown { get; private set; }

    public static bool HZInitialized()
    {
        // The stand-in network is ready as soon as it is loaded.
        return true;
    }

    public static bool IncentivizedAdAvaialable()
    {
        return Available;
    }

    public static bool InterstitialAdAvailable()
    {
        return Available;
    }

    /// <summary>
    /// Plays a rewarded video at once and calls the callback for how it ended: onSuccess when
    /// watched to the end, onSkipped when skipped, onFail when it failed or no ad was available.
    /// </summary>
    public static void ShowVideoAd(Action onSuccess, Action onFail, Action onSkipped)
    {
        if (!Available || Outcome == VideoOutcome.Failed)
        {
            Debug.Log("[Ads] rewarded video: failed");
            if (onFail != null) onFail();
            return;
        }

        VideosShown++;
        if (Outcome == VideoOutcome.Skipped)
        {
            Debug.Log("[Ads] rewarded video: skipped");
            if (onSkipped != null) onSkipped();
        }
        else
        {
            Debug.Log("[Ads] rewarded video: completed");
            if (onSuccess != null) onSuccess();
        }
    }

    /// <summary>
    /// Shows an interstitial at once: onShown is called when it has been shown and closed
    /// (skipping closes it too), onFail when it failed or no ad was available.
    /// </summary>
    public static void ShowIntersitialAd(Action onShown, Action onFail)
    {
        if (!Available || Outcome == VideoOutcome.Failed)
        {
            Debug.Log("[Ads] interstitial failed");
            if (onFail != null) onFail();
            return;
        }

        InterstitialsShown++;
        Debug.Log("[Ads] interstitial shown");
        if (onShown != null) onShown();
    }

    public static void ShowBannerAd()
    {
        BannerShown = true;
        Debug.Log("[Ads] banner shown");
    }

    public static void RemoveBannerAd()
    {
        BannerShown = false;
        Debug.Log("[Ads] banner removed");
    }

}
