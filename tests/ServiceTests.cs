/*
 * Checks the game's use of outside services: notifications, native sharing, cross-promotion
 * banners and icons, remote settings, purchase tracking and the traceback integration. Tests
 * either play whole rounds through Play.Run and LoseARound or call the service classes directly.
 * They then read what each service recorded, such as scheduled notifications, opened URLs, share
 * counts and the events and transactions on the recording Tenjin instance. Promotion checks read
 * the titles from the "PromoData" asset in the currently loaded cross-promo bundle through Titles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Soomla.Traceback;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Notifications = Assets.SimpleAndroidNotifications.NotificationManager;

/// <summary>Notifications, share, cross promotion, and the outside services.</summary>
public class ServiceTests
{
    const string TenjinKey = "YOUR_TENJIN_API_KEY";

    /// <summary>
    /// The cast throws if the instance returned for the key is not a RecordingTenjin, so every test
    /// reading events relies on that type.
    /// </summary>
    static RecordingTenjin Tenjin() { return (RecordingTenjin)global::Tenjin.getInstance(TenjinKey); }

    /// <summary>Plays a round that collects no coins and ends on the results screen.</summary>
    static void LoseARound()
    {
        Play.Run("click PlayButton");
        // All pooled coins are recycled so the round ends with no coins collected.
        foreach (Coin c in UnityEngine.Object.FindObjectsOfType<Coin>()) PoolManager.Recycle(c.gameObject);
        // Holding 40 frames and then 20 frames, with waits between, ends the run and brings up the
        // results screen within the frames given.
        Play.Run("hold 40;frames 30;hold 20;frames 210");
        Assert.Equal(GameStates.EOR, GameController.currentState);
    }

    static PromoDataProbabilitySet Titles()
    {
        // The asset is loaded from whatever bundle is current, so a test that replaces
        // currentBundle changes what this returns.
        return CrossPromoBundleLoader.inst.currentBundle.LoadAsset<PromoDataObject>("PromoData").adInfo;
    }

    static bool Active(string name) { return Play.Find(name) != null; }

    // ---------------------------------------------------------------- end to end

    [Fact]
    public void FirstUnlockAsksForNotificationsRoundsScheduleThemAndTheNextUnlockAsksToRate()
    {
        Play.Start();
        // The coins are set before Restart so the new session reads them at startup.
        PlayerPrefs.SetInt("Coins", 2500);
        Play.Restart();
        LoseARound();
        Play.Run("click UnlockButton;frames 10;click AwesomeButton");
        Assert.True(Active("NotificationsOptIn"));
        // The tap after allowing closes the reward flow, which returns the game to the start of a
        // round.
        Play.Run("click AllowNotificationsButton;tap;frames 5");
        Assert.False(Active("NotificationsOptIn"));
        Assert.Equal(GameStates.SOR, GameController.currentState);
        // Allowing notifications and finishing the round leaves two scheduled.
        Assert.Equal(2, Notifications.Scheduled.Count);

        Play.Run("tap;frames 5");
        LoseARound();
        Play.Run("click UnlockButton;frames 10;click AwesomeButton");
        // The opt-in is asked for only once; the second unlock asks for a rating instead.
        Assert.False(Active("NotificationsOptIn"));
        Assert.True(Active("RateMe"));
        Play.Run("click RateButton");
        Assert.Contains("market://details?id=com.example.ropegame", Application.openedURLs);
        Play.NoErrors();
    }

    [Fact]
    public void ShareRendersThePictureSharesTheScoreAndGivesTheCoinsOnce()
    {
        Play.Start();
        LoseARound();
        // Score and coins are read before sharing so the reward can be checked against them.
        int score = PlayerController.instance.score, coins = GameController.instance.CoinParam;
        Assert.True(Active("FreeCoins"));
        Play.Run("click ShareButton;frames 3");
        string file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        Assert.Equal(file, NativeShare.LastFilePath);
        // Only the first four bytes are compared, so this checks that a PNG file was written, not
        // what it shows.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4).ToArray());
        Assert.StartsWith("I scored " + score + " on the ropes! ", NativeShare.LastText);
        // The reward of 200 matches the default ShareIncentivizedAmount that
        // RemoteValuesReplaceTheDefaults asserts.
        Assert.Equal(coins + 200, GameController.instance.CoinParam);
        Assert.False(Active("FreeCoins"));

        Play.Run("click ShareButton;frames 3");
        // A second share still goes out, but it pays nothing because the free-coins offer is gone.
        Assert.Equal(2, NativeShare.ShareCount);
        Assert.Equal(coins + 200, GameController.instance.CoinParam);
        Play.NoErrors();
    }

    [Fact]
    public void PromoIconPanelAndBannersShowTheBundlesTitlesAndOpenTheirTrackingLinks()
    {
        Play.Start();
        Play.Run("click MoreGamesButton");
        Assert.True(Active("PromoBanners"));
        Play.Run("click PromoBanner2");
        // Each banner link ends in one of the four tracking codes for this app.
        Assert.Matches(@"^https://track\.tenjin\.io/v0/click/code[0-3]$", Application.openedURLs.Last());
        Play.Run("click PromoBannersClose;click FeaturedGameButton");
        Assert.False(Active("PromoBanners"));
        Play.Run("click PromoPanelButton");
        // The featured game button opens no URL, so the panel button's link is only the second
        // one.
        Assert.Equal(2, Application.openedURLs.Count);

        Play.Run("click PromoPanelClose");
        LoseARound();
        string title = Play.Text("PromoName");
        Assert.Contains(title, new[] { "Sky Hop", "River Raft", "Cave Climb", "Desert Dash" });
        Play.Run("click PromoIconButton");
        int index = Titles().objects.FindIndex(p => p.appName == title);
        // The expected link uses the clicked title's code stored under this app's identifier.
        Assert.Equal("https://track.tenjin.io/v0/click/" + Titles().objects[index].tenjinCodes[Application.identifier], Application.openedURLs.Last());
        Play.NoErrors();
    }

    [Fact]
    public void ServicesStartWithTheGameAndTrackTheAppComingBack()
    {
        Play.Start();
        Assert.True(PlayGamesPlatform.IsActivated);
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(1, Facebook.Unity.FB.ActivationCount);
        Assert.Equal(1, Tenjin().ConnectCount);
        Assert.Equal("YOUR_SOOMLA_APP_KEY", SoomlaTraceback.AppKey);

        Play.Run("background");
        // Going to the background does not connect again; only resuming does, and that also
        // activates Facebook a second time.
        Assert.Equal(1, Tenjin().ConnectCount);
        Play.Run("resume");
        Assert.Equal(2, Tenjin().ConnectCount);
        Assert.Equal(2, Facebook.Unity.FB.ActivationCount);

        Play.Run("click LeaderboardButton");
        Assert.Equal(new[] { "YOUR_LEADERBOARD_ID" }, PlayGamesPlatform.LeaderboardsShown);
        // The coins are set before the round so the unlock button on the results screen has enough
        // to spend.
        GameController.instance.CoinParam = 1000;
        LoseARound();
        // The first death fires the milestone event once, with value "1".
        Assert.Single(Tenjin().Events, e => e.Name == "milstone_deaths" && e.Value == "1");
        Play.Run("click UnlockButton");
        Assert.True(PlayGamesPlatform.AchievementProgress.ContainsKey("ACHIEVEMENT_ID"));
        UIHandler.instance.RateMePopup();
        Play.Run("click WebsiteButton");
        Assert.Equal("https://example.com/ropegame", Application.openedURLs.Last());
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void OptInAndRateMeShowOnceEachAndOnlyAllowedNotificationsAreScheduled()
    {
        Play.Start();
        // Transform.Find is used because it also finds inactive children, which GameObject.Find
        // does not.
        FirstPushNotificationNotifier notifier = GameObject.Find("Canvas").transform.Find("RewardPanel").GetComponent<FirstPushNotificationNotifier>();
        notifier.TriggerPushPopUpIfNeeded();
        Assert.True(Active("NotificationsOptIn"));
        Play.Run("click DenyNotificationsButton");
        GameController.instance.Die();
        // After notifications are denied, a death schedules nothing.
        Assert.Empty(Notifications.Scheduled);

        notifier.TriggerPushPopUpIfNeeded();
        // The second trigger skips the opt-in and asks for a rating; after Rate later, a third
        // trigger shows neither.
        Assert.False(Active("NotificationsOptIn"));
        Assert.True(Active("RateMe"));
        Play.Run("click RateLaterButton");
        notifier.TriggerPushPopUpIfNeeded();
        Assert.False(Active("RateMe"));

        PlayerPrefs.SetInt("HasAcceptedNotiPopup", 1);
        GameController.instance.Die();
        Assert.Single(Notifications.Scheduled);
        // Once accepted, a death schedules one notification at least 1.9 days ahead.
        Assert.True(Notifications.Scheduled[0].FireTime > DateTime.Now.AddDays(1.9));

        NotificationManager.ScheduleChristmasNotif();
        var christmas = Notifications.Scheduled.Last();
        Assert.Equal("A new Christmas Level Is Ready To Play!", christmas.Message);
        NotificationManager.ScheduleGenericNotification("t", "later", DateTime.Now.AddHours(3));
        NotificationManager.CancelChristmasNotif();
        // Cancelling removes only the Christmas one, leaving the death notification and the
        // generic one.
        Assert.Equal(2, Notifications.Scheduled.Count);
        Assert.DoesNotContain(Notifications.Scheduled, n => n.Id == christmas.Id);
    }

    [Fact]
    public void ShareCoinsComeBackOnlyOnAResultsScreenOpenedAfterTheHour()
    {
        Play.Start();
        LoseARound();
        Play.Run("click ShareButton");
        int coins = GameController.instance.CoinParam;
        GameObject eor = Play.Find("EndOfRound");
        eor.SetActive(false);
        eor.SetActive(true);
        // Reopening the results screen within the wait does not offer the coins again, and sharing
        // then pays nothing.
        Assert.False(Active("FreeCoins"));
        Play.Run("click ShareButton");
        Assert.Equal(coins, GameController.instance.CoinParam);

        // Setting the stored time to two seconds ago makes the next opening of the results screen
        // offer the coins again.
        PlayerPrefs.SetString("FreecoinTime", DateTime.Now.AddSeconds(-2).ToString());
        eor.SetActive(false);
        eor.SetActive(true);
        Assert.True(Active("FreeCoins"));
        Play.Run("click ShareButton");
        Assert.Equal(coins + 200, GameController.instance.CoinParam);
    }

    [Fact]
    public void TrackingCodesAreReadPerHostAppAndTitlesWithoutOneHereAreDropped()
    {
        Play.Start();
        PromoDataProbabilitySet titles = Titles();
        Assert.Equal(new[] { "Sky Hop", "River Raft", "Cave Climb", "Desert Dash" }, titles.objects.Select(p => p.appName));
        Assert.Equal(4, titles.count);
        // The weights add up to 100, and the first title carries the most.
        Assert.Equal(new[] { 37.5f, 25f, 25f, 12.5f }, titles.weightings);
        Assert.Equal("code2", titles.objects[2].tenjinCodes[Application.identifier]);
        // Codes are kept for each host app, so the same title has a different code for another
        // identifier.
        Assert.Equal("other2", titles.objects[2].tenjinCodes["com.example.otherapp"]);

        AssetBundle bundle = new AssetBundle();
        PromoDataObject data = ScriptableObject.CreateInstance<PromoDataObject>();
        data.adInfo = new PromoDataProbabilitySet(titles.objects[0]);
        CrossPromoBundleLoader.inst.currentBundle = bundle;
        // With an empty bundle made current, no tracking code is found for the title, so it is
        // dropped, count falls to 0 and an error is logged.
        CrossPromoPopUp.instance.UpdateBundleInfo(data);
        Assert.Equal(0, data.adInfo.count);
        Assert.Contains(Debug.errors, e => e.Contains("Tenjin codes not found"));
    }

    [Fact]
    public void PromoPicksFollowTheWeightsAndBannersNeverRepeatATitle()
    {
        Play.Start(3);
        PromoDataProbabilitySet titles = Titles();
        int[] counts = new int[4];
        int index;
        for (int i = 0; i < 3000; i++)
        {
            // Indices 0 and 2 are excluded, leaving weights 25 and 12.5, so index 1 should come up
            // 25 / 37.5 = 2/3 of the time, about 2000 of 3000 picks.
            titles.GetRandom(out index, true, 0, 2);
            counts[index]++;
        }
        Assert.Equal(0, counts[0] + counts[2]);
        Assert.InRange(counts[1], 1850, 2150);

        // forcedOption chooses which title the icon shows; River Raft uses the animated icon, not
        // the static one.
        titles.forcedOption = 1;
        CrossPromoPopUp.instance.ShowSmallIcon();
        Assert.Equal("River Raft", Play.Text("PromoName"));
        Assert.True(Active("AnimatedIcon") && !Active("StaticIcon"));
        titles.forcedOption = 2;
        CrossPromoPopUp.instance.ShowSmallIcon();
        UnityEngine.Video.VideoPlayer video = Play.Find("AnimatedIcon").GetComponent<UnityEngine.Video.VideoPlayer>();
        // For the third title the video icon plays that title's own clip.
        Assert.True(video.isPlaying && video.clip.name == "caveclimbVideo");
        CrossPromoPopUp.instance.ClosePopup();
        Image[] banners = Enumerable.Range(1, 3).Select(i => GameObject.Find("Canvas").transform.Find("HUD/CrossPromo/PromoBanners/PromoBanner" + i).GetComponent<Image>()).ToArray();
        for (int i = 0; i < 20; i++)
        {
            CrossPromoPopUp.instance.ShowMultiPromoBanners();
            // Each of the 20 showings must fill the three banners with three different sprites.
            Assert.Equal(3, banners.Select(b => b.sprite.name).Distinct().Count());
            CrossPromoPopUp.instance.ClosePopup();
        }

        titles.RemoveAt(0);
        // Removing two of the four titles leaves fewer than three, so the banners are not shown at
        // all.
        titles.RemoveAt(0);
        CrossPromoPopUp.instance.ShowMultiPromoBanners();
        Assert.False(Active("PromoBanners"));
    }

    [Fact]
    public void RemoteValuesReplaceTheDefaults()
    {
        Play.Start();
        Assert.Equal(200, RemoteSync.ShareIncentivizedAmount);
        Assert.Equal(0.25f, RemoteSync.SpinInterval);
        // Loading remote values replaces the defaults read just above; keys that are not given
        // keep their default, as the 48-hour timer shows.
        RemoteSettings.Load(new Dictionary<string, object> { { "ShareIncentivizedAmount", 50 }, { "SpinInterval", 1.5f }, { "BannerAdsEnabled", true } });
        Assert.Equal(50, RemoteSync.ShareIncentivizedAmount);
        Assert.Equal(1.5f, RemoteSync.SpinInterval);
        Assert.True(RemoteSync.BannerAdEnabled);
        Assert.Equal(48, RemoteSync.FppTimerDurationHours);
    }

    static PurchaseEventArgs Purchase(string product, decimal price, string payloadId)
    {
        // The payload is JSON holding the order as a nested JSON string together with a signature;
        // the receipt then embeds that whole payload as one escaped string.
        string payload = "{\"json\":\"{\\\"orderId\\\":\\\"" + payloadId + "\\\"}\",\"signature\":\"sig-" + payloadId + "\"}";
        string receipt = "{\"Store\":\"GooglePlay\",\"Payload\":" + System.Text.Json.JsonSerializer.Serialize(payload) + "}";
        return new PurchaseEventArgs(new Product(new ProductDefinition(product), new ProductMetadata("$" + price, price, "USD"), receipt));
    }

    [Fact]
    public void DeathMilestonesReceiptsAndRepeatPurchasesAreTrackedOnce()
    {
        Play.Start();
        for (int i = 0; i < 60; i++) UAManager.DeathMilstones();
        // Of 60 deaths, only the 1st and the 50th send a milestone event.
        Assert.Equal(new[] { "1", "50" }, Tenjin().Events.Where(e => e.Name == "milstone_deaths").Select(e => e.Value));

        UAManager.ValidateRecipt(Purchase("no_ads", 0.99m, "a"));
        UAManager.ValidateRecipt(Purchase("no_ads", 0.99m, "a"));
        // A second receipt with the same order id is not tracked again.
        RecordingTenjin.TransactionRecord t = Assert.Single(Tenjin().Transactions);
        Assert.Equal("no_ads", t.ProductId);
        Assert.Equal(0.99, t.UnitPrice);
        // The stored receipt is the inner order JSON, unescaped from the payload.
        Assert.Equal("{\"orderId\":\"a\"}", t.Receipt);
        Assert.Equal("sig-a", t.Signature);
        // A first purchase does not count as a repeat.
        Assert.DoesNotContain(Tenjin().Events, e => e.Name == "repeat_purchase");

        UAManager.ValidateRecipt(Purchase("dragon", 1.99m, "b"));
        UAManager.ValidateRecipt(Purchase("fpp", 2.99m, "c"));
        Assert.Equal(3, Tenjin().Transactions.Count);
        // Three different orders give three transactions but only one repeat-purchase event.
        Assert.Single(Tenjin().Events, e => e.Name == "repeat_purchase");

        // A receipt that is a JSON array cannot be read, so nothing is tracked and an error is
        // logged.
        UAManager.ValidateRecipt(new PurchaseEventArgs(new Product(new ProductDefinition("x"), new ProductMetadata("$1", 1m, "USD"), "[]")));
        Assert.Equal(3, Tenjin().Transactions.Count);
        Assert.Contains(Debug.errors, e => e.Contains("Could not validate purchase"));
    }

    [Fact]
    public void TracebackRegistersTheAdMobIntegrationWithItsLibraries()
    {
        Play.Start();
        // Exactly one integration is registered, and it is the AdMob one.
        NativeTracebackIntegration admob = Assert.Single(SoomlaTraceback.Integrations);
        Assert.Equal("admob", admob.GetIntegrationName());
        Assert.Equal("AdMob", admob.GetIntegrationDisplayName());
        Assert.Equal("3.1.1", admob.GetIntegrationVersion());
        Assert.Equal(new[] { "Plugins/iOS/SoomlaTraceback/libAdMobTracebackIntegration.a", "Plugins/Android/SoomlaTraceback/libs/AdMobTracebackIntegration.jar" }, admob.GetDependencies());
        Assert.Equal("", admob.GetAndroidClassName());
    }
}
