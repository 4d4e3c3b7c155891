using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Game-side analytics calls.
/// </summary>
public class AnalyticController : MonoBehaviour
{
    public static AnalyticController instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Sends the "rewarded_ad" event with the ad's placement as its type, as the spin wheel and
    /// the reroll do.
    /// </summary>
    public void WatchedAdType(string type)
    {
        Analytics.CustomEvent("rewarded_ad", new Dictionary<string, object>
        {
            { "type", type }
        });
    }
}
