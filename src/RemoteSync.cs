/*
 * Holds game-tuning numbers as static properties that any code can read but only this class can
 * set. Awake fills them with built-in defaults and subscribes UpdateRemoteSettings to
 * RemoteSettings.Updated. Each time that event fires, every property is overwritten from the
 * fetched remote settings. OnDestroy removes the subscription, so a destroyed instance no longer
 * writes the values. Until an instance has run Awake, the properties hold zero or false.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class RemoteSync : MonoBehaviour 
{
    public static int InterstitialCooldown { get; private set; }
    public static int RewardedAdFreeCoinsMin { get; private set; }
    public static int RewardedAdFreeCoinsMax { get; private set; }
    public static int LootBoxCost { get; private set; }

    public static int FppRoundShown { get; private set; }
    public static int FppTimerDurationHours { get; private set; }

    public static int RateRoundShown { get; private set; }
    public static int RoundsTilRateResurface { get; private set; }

    public static float SpinInterval { get; private set; }
    public static bool ResumeResetCooldown { get; private set; }

    public static int ShareIncentivizedAmount { get; private set; }

    public static bool ThreeDeathInterstital { get; private set; }
    
    public static bool BannerAdEnabled { get; private set; }

    /// <summary>
    /// These defaults are what readers see before the first Updated event. The properties are
    /// static, so a second instance's Awake resets them to these values even after remote values
    /// have arrived.
    /// </summary>
    void Awake()
    {
        InterstitialCooldown = 90;
        RewardedAdFreeCoinsMin = 30;
        RewardedAdFreeCoinsMax = 50;
        LootBoxCost = 500;
        FppRoundShown = 5;
        FppTimerDurationHours = 48;
        RateRoundShown = 15;
        RoundsTilRateResurface = 30;
        SpinInterval = 0.25f;
        ResumeResetCooldown = false;
        ShareIncentivizedAmount = 200;
        ThreeDeathInterstital = false;
        BannerAdEnabled = false;


        // Removed again when this instance is destroyed.
        RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);
    }

    void OnDestroy()
    {
        // A new delegate still removes the one added in Awake, because delegates compare equal
        // when they share the same target and method.
        RemoteSettings.Updated -= new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);
    }


    /// <summary>
    /// Each value is read without a fallback argument, so the Awake default is replaced even for a
    /// key the fetched settings lack.
    /// </summary>
    void UpdateRemoteSettings()
    {
        InterstitialCooldown = RemoteSettings.GetInt("InterstitialCooldown");
        RewardedAdFreeCoinsMin = RemoteSettings.GetInt("RewardedAdFreeCoinsMin");
        RewardedAdFreeCoinsMax = RemoteSettings.GetInt("RewardedAdFreeCoinsMax");
        LootBoxCost = RemoteSettings.GetInt("LootBoxCost");
        FppRoundShown = RemoteSettings.GetInt("FppRoundShown");
        FppTimerDurationHours = RemoteSettings.GetInt("FppTimerDurationHours");
        RateRoundShown = RemoteSettings.GetInt("RateRoundShown");
        RoundsTilRateResurface = RemoteSettings.GetInt("RoundsTilRateResurface");
        SpinInterval = RemoteSettings.GetFloat("SpinInterval");
        ResumeResetCooldown = RemoteSettings.GetBool("ResumeResetCooldown");
        ShareIncentivizedAmount = RemoteSettings.GetInt("ShareIncentivizedAmount");
        ThreeDeathInterstital = RemoteSettings.GetBool("ThreeDeathInterstital");
        BannerAdEnabled = RemoteSettings.GetBool("BannerAdsEnabled");
        
    }
}
