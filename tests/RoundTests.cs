/*
 * Checks the core loop through the Play harness: the menu, and scripted holds and taps that jump
 * the two roped players in turn. It also covers platform scoring, falling and tipping platforms,
 * ground generated by score tier, coin collection, death and the end-of-round screen. The ads,
 * score reports and notifications tied to each round are checked too. Input is a script of holds,
 * taps, clicks and frame counts: a 40-frame hold is a full jump that lands 6 units on, while a
 * bare tap only hops. Several tests call GameController.instance.Die directly to run the round-end
 * work without playing a round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu, a round of jumps, coins, and death to the next round.</summary>
public class RoundTests
{
    /// <summary>
    /// The first jump lands player 2 at x 6, the second lands player 1 at x 12.
    /// </summary>
    static void Jump() { Play.Run("hold 40;frames 30"); }

    static void ClearCoins()
    {
        // Returns every scene coin to the pool so only the coins a test places can be collected.
        foreach (Coin c in Object.FindObjectsOfType<Coin>()) PoolManager.Recycle(c.gameObject);
    }

    [Fact]
    public void OpensOnTheMenuAndPlayShowsTheSavedCoinsAndHighScore()
    {
        Play.Start();
        PlayerPrefs.SetInt("Coins", 42);
        PlayerPrefs.SetInt("HighScore", 300);
        Play.Restart();
        Assert.NotNull(Play.Find("MainMenu"));
        Assert.Contains("Intro", AudioController.PlayedIds);

        Play.Run("click PlayButton");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.Null(Play.Find("MainMenu"));
        Assert.Equal("42", Play.Text("StartCoins"));
        Assert.Equal("300", Play.Text("HighScore"));
        Assert.NotNull(Play.Find("SpinButton"));
        Play.NoErrors();
    }

    [Fact]
    public void SpinButtonNeedsAReadyWheelAndAnAd()
    {
        Play.Start();
        // Either ads being unavailable or a spin just taken hides the spin button; each case
        // starts a fresh game.
        AdManager.Available = false;
        Play.Run("click PlayButton");
        Assert.Null(Play.Find("SpinButton"));

        Play.Start();
        SpinWheel.LastSpin = System.DateTime.Now;
        Play.Run("click PlayButton");
        Assert.Null(Play.Find("SpinButton"));
    }

    [Fact]
    public void HeldTouchesMakeThePlayersJumpInTurnAndLandScoring()
    {
        Play.Start();
        float cameraX = Camera.main.transform.position.x;
        Play.Run("click PlayButton");
        Jump();
        Assert.Equal(GameStates.PLAYING, GameController.currentState);
        Assert.NotNull(Play.Find("Game"));
        // Player 2 jumps first, from -1.5 to 6, and the turn passes to player 1. The landing
        // scores 160, which also becomes the saved high score.
        Assert.Equal(6f, Play.Player(2).transform.position.x, 1);
        Assert.Equal(PlayerObject.PlayerStates.Grounded, Play.Player(2).currentState);
        Assert.True(Play.Player(1).myTurn);
        Assert.Equal(160, PlayerController.instance.score);
        Assert.Equal("160", Play.Text("Score"));
        Assert.Equal(160, PlayerPrefs.GetInt("HighScore"));

        Jump();
        Assert.Equal(12f, Play.Player(1).transform.position.x, 1);
        Assert.True(Play.Player(2).myTurn);
        Assert.True(Camera.main.transform.position.x > cameraX + 8f);
        LineRenderer rope = Rope.instance.m_lineRend;
        // The rope's line renderer runs from player 1 at its first point to player 2 at its last.
        Assert.Equal(Play.Player(1).transform.position.x, rope.GetPosition(0).x, 1);
        Assert.Equal(Play.Player(2).transform.position.x, rope.GetPosition(rope.positionCount - 1).x, 1);
        Play.NoErrors();
    }

    [Fact]
    public void ATapIsAHopAndOnlyTheTurnHolderJumps()
    {
        Play.Start();
        Play.Run("click PlayButton;tap;frames 40");
        // A tap hop keeps player 2 between -1.4 and 1 and does not pass the turn.
        Assert.InRange(Play.Player(2).transform.position.x, -1.4f, 1f);
        Assert.Equal(0f, Play.Player(1).transform.position.x, 2);
        Assert.True(Play.Player(1).myTurn);
    }

    [Fact]
    public void TheRopePullsStretchedPlayersTogether()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // Moving player 1 out to x 18 is expected to give the two players velocities toward each
        // other within 3 frames.
        Play.Player(1).transform.position = new Vector3(18f, 0.5f, 0f);
        Play.Run("frames 3");
        Assert.True(Play.Player(1).m_rigidBody.velocity.x < 0f);
        Assert.True(Play.Player(2).m_rigidBody.velocity.x > 0f);
    }

    [Fact]
    public void PlatformsScoreOnceAndFallingAndTippingOnesDrop()
    {
        Play.Start();
        Play.Run("click PlayButton");
        GroundScorer[] scorers = Object.FindObjectsOfType<GroundScorer>();
        GroundScorer falling = scorers.First(g => g.myType == Stats.groundType.FALLING);
        int before = PlayerController.instance.score;
        // AddScore awards only once per platform while lastBlockLanded is unchanged. The award is
        // 100 plus 150 for each ground id above 1, so id 3 gives 400.
        Assert.True(falling.AddScore(ref PlayerObject.lastBlockLanded));
        Assert.False(falling.AddScore(ref PlayerObject.lastBlockLanded));
        Assert.Equal(before + 100 + 150 * (falling.groundID - 1), PlayerController.instance.score);
        float y = falling.transform.position.y;
        Play.Run("frames 90");
        Assert.True(falling.transform.position.y < y - 0.2f);

        Play.Run("frames 600");
        GameController.currentState = GameStates.PLAYING;
        GroundScorer tipping = Object.FindObjectsOfType<GroundScorer>().First(g => g.myType == Stats.groundType.TIPPING);
        // lastBlockLanded is cleared to 0 so the tipping platform can score again.
        PlayerObject.lastBlockLanded = 0;
        // With a 2-second tipping time, the platform is still kinematic at 90 frames. By 150
        // frames it has left its parent and falls under physics.
        tipping.tippingTime = 2f;
        tipping.AddScore(ref PlayerObject.lastBlockLanded);
        Play.Run("frames 90");
        Assert.True(tipping.GetComponent<Rigidbody2D>().isKinematic);
        Play.Run("frames 60");
        Assert.Null(tipping.transform.parent);
        Assert.False(tipping.GetComponent<Rigidbody2D>().isKinematic);
    }

    /// <summary>A restart hands back the pooled kit the last round landed on, whose platforms dropped; it plays as new.</summary>
    [Fact]
    public void EveryRoundsFirstTwoJumpsLandAndScoreOnTheKitsTheLastRoundSpent()
    {
        Play.Start();
        Play.Run("click PlayButton");
        for (int round = 0; round < 10; round++)
        {
            // Each round's first two holds must land at 6 and 12 and score at least 100.
            Play.Run("hold 40");
            Assert.Equal(6f, Play.Player(2).transform.position.x, 1);
            int score = PlayerController.instance.score;
            Play.Run("hold 40");
            Assert.Equal(12f, Play.Player(1).transform.position.x, 1);
            Assert.Equal(PlayerObject.PlayerStates.Grounded, Play.Player(1).currentState);
            Assert.True(PlayerController.instance.score >= score + 100);
            Play.Run("frames 120;click ResetButton;frames 5");
            // A first purchase offer may appear after a reset; declining it lets the loop start
            // the next round.
            if (Play.Find("FirstPurchaseOffer") != null) Play.Run("click NoThanksButton");
        }
    }

    [Fact]
    public void GroundFollowsTheScoreThroughTheTiersAndIsRecycledBehind()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // At 1000 points the door into the hard tier and a bridge appear, and easy kits behind x
        // 40 are gone. At 1600 the exit door appears, hard kits reach beyond x 100, and the entry
        // door is removed.
        PlayerController.instance.score = 1000;
        Play.Run("frames 60");
        Assert.Contains(Roots(), t => t.name.StartsWith("ToHardDoor") && t.position.x >= 60f);
        Assert.Contains(Roots(), t => t.name == "HardBridge");
        Assert.DoesNotContain(Roots(), t => t.name.StartsWith("EasyKit") && t.position.x < 40f);

        PlayerController.instance.score = 1600;
        Play.Run("frames 60");
        Assert.Contains(Roots(), t => t.name.StartsWith("FromHardDoor"));
        Assert.Contains(Roots(), t => t.name.StartsWith("HardKit") && t.position.x > 100f);
        Assert.DoesNotContain(Roots(), t => t.name.StartsWith("ToHardDoor"));
    }

    /// <summary>
    /// Root transforms only, which is where the tests look for kits and doors by name.
    /// </summary>
    static Transform[] Roots() { return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray(); }

    [Fact]
    public void CoinsOnTheWayAreCollectedAndSaved()
    {
        Play.Start();
        Play.Run("click PlayButton");
        ClearCoins();
        // This point lies on the first jump's arc, so the jump collects the coin.
        GameObject coin = PoolManager.GetGameObject(GameController.instance.PlatformCoin, new Vector3(2.2f, 3.6f, 0f), null);
        Jump();
        Assert.Equal(1, GameController.instance.CoinParam);
        Assert.Equal(1, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("1", Play.Text("GameCoins"));
        Assert.Equal("1", MonkeyUIController.instance.startRoundUIController.coinText.text);
        Assert.Contains("Coin", AudioController.PlayedIds);
        // A collected coin has its collider disabled.
        Assert.False(coin.GetComponent<Collider2D>().enabled);
        Play.NoErrors();
    }

    [Fact]
    public void ACoinCountsOnceEvenUnderBothPlayersAndTwiceWithTheFirstPurchasePackage()
    {
        Play.Start();
        ClearCoins();
        // With no PlayButton click, the players stand at the start. A coin at this spot sits under
        // both players yet counts once. With HasFPP set, the next coin adds 2, taking the balance
        // from 1 to 3.
        PoolManager.GetGameObject(GameController.instance.PlatformCoin, new Vector3(-0.75f, 0.8f, 0f), null);
        Play.Run("frames 3");
        Assert.Equal(1, GameController.instance.CoinParam);

        PlayerPrefs.SetInt("HasFPP", 1);
        PoolManager.GetGameObject(GameController.instance.PlatformCoin, new Vector3(0f, 0.8f, 0f), null);
        Play.Run("frames 3");
        Assert.Equal(3, GameController.instance.CoinParam);
    }

    [Fact]
    public void CoinArcsLayTheirCoinsEvenlyAlongTheCurve()
    {
        Play.Start();
        var kits = Play.Kits();
        // The first jungle platform of the first kit must carry 5 arc coins. They sit at curve
        // parameters 0, 0.25, 0.5, 0.75 and 1, each within 0.01.
        GameObject kit = Object.Instantiate(kits[0].junglePlatforms[0]);
        CoinSpline spline = kit.GetComponentInChildren<CoinSpline>();
        Coin[] coins = spline.GetComponentsInChildren<Coin>(true);
        Assert.Equal(5, coins.Length);
        for (int i = 0; i < 5; i++)
            Assert.Contains(coins, c => (c.transform.position - spline.GetPointOnCurve(i / 4f)).magnitude < 0.01f);

        // Disabling the kit disables every coin; re-enabling it brings all 5 back active.
        kit.SetActive(false);
        Assert.All(coins, c => Assert.False(c.gameObject.activeSelf));
        kit.SetActive(true);
        Assert.Equal(5, spline.GetComponentsInChildren<Coin>().Length);
    }

    [Fact]
    public void FallingIntoAGapEndsTheRoundAndATapStartsTheNext()
    {
        Play.Start();
        Play.Run("click PlayButton");
        Jump();
        // A 20-frame hold after the first landing is a short hop that drops player 1 into a gap,
        // and the white flash plays.
        Play.Run("hold 20;frames 60");
        Assert.Equal(PlayerObject.PlayerStates.Dead, Play.Player(1).currentState);
        Assert.True(WhiteFlash.instance.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlashQuick"));
        int score = PlayerController.instance.score;
        Play.Run("frames 150");
        Assert.Equal(GameStates.EOR, GameController.currentState);
        Assert.NotNull(Play.Find("EndOfRound"));
        // After one round, the jackpot slider reads 4 to 5. Unlock progress is 1 minus coins over
        // 1000, so 250 coins gives 0.75.
        Assert.InRange(Play.Find("JackpotTurns").GetComponent<Slider>().value, 4f, 5f);
        Assert.Equal(1f - GameController.instance.CoinParam / 1000f, Play.Find("UnlockProgress").GetComponent<Slider>().value, 3);

        Play.Run("tap;frames 5");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("RoundsPlayed"));
        // Experience gained is a tenth of the score, so 160 points add 16.
        Assert.Equal(score / 10, PlayerPrefs.GetInt("PlayerEXP_Chimps"));
        Assert.Contains(Social.reportedScores, s => s.Value == score);
        // The next round puts player 2 back at -1.5, centres the camera at x 1 and gives player 2
        // the turn.
        Assert.Equal(new Vector3(-1.5f, 0f, 0f), Play.Player(2).transform.position);
        Assert.Equal(1f, Camera.main.transform.position.x, 2);
        Assert.True(Play.Player(2).myTurn);
        Play.NoErrors();
    }

    [Fact]
    public void ExperienceRaisesTheLevelThatSetsTheRopeLength()
    {
        Play.Start();
        // The default rope length is 14; 350 EXP raises it to 16 with a maximum pull of 44.
        Assert.Equal(14f, PlayerController.instance.ropeLen);
        PlayerPrefs.SetInt("PlayerEXP_Chimps", 350);
        Play.Restart();
        Assert.Equal(16f, PlayerController.instance.ropeLen);
        Assert.Equal(44f, PlayerController.instance.maxRopePull);
    }

    [Fact]
    public void RoundStartsShowTheInterstitialAfterItsCooldownAndTheBannerWhenEnabled()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // With Interstitial at -1, the first Die shows one interstitial and stores a value of at
        // least 90. The second Die then shows none.
        PlayerPrefs.SetInt("Interstitial", -1);
        RemoteSettings.Load(new Dictionary<string, object> { { "BannerAdsEnabled", true } });
        GameController.instance.Die();
        Assert.Equal(1, AdManager.InterstitialsShown);
        Assert.True(AdManager.BannerShown);
        Assert.True(PlayerPrefs.GetInt("Interstitial") >= 90);
        GameController.instance.Die();
        Assert.Equal(1, AdManager.InterstitialsShown);

        Play.Start();
        // noAds keeps the banner hidden even when remote settings enable banners.
        PlayerPrefs.SetInt("noAds", 1);
        RemoteSettings.Load(new Dictionary<string, object> { { "BannerAdsEnabled", true } });
        GameController.instance.Die();
        Assert.False(AdManager.BannerShown);
    }

    [Fact]
    public void SavingAScoreReportsItAndUnlocksTheScoreAchievements()
    {
        Play.Start();
        // 1600 is reported and grants the 1500 achievement key but not the 3000 one. A later 900
        // is not reported.
        PlayerController.instance.score = 1600;
        GameController.instance.Die();
        Assert.Contains(Social.reportedScores, s => s.Value == 1600);
        Assert.True(GooglePlayGames.PlayGamesPlatform.AchievementProgress.ContainsKey("YOUR_ACHIEVEMENT_ID_1500"));
        Assert.False(GooglePlayGames.PlayGamesPlatform.AchievementProgress.ContainsKey("YOUR_ACHIEVEMENT_ID_3000"));

        PlayerController.instance.score = 900;
        GameController.instance.Die();
        Assert.DoesNotContain(Social.reportedScores, s => s.Value == 900);
    }

    [Fact]
    public void EachRoundReplacesTheScheduledNotifications()
    {
        Play.Start();
        // Accepted notifications and 1500 saved coins make notifications scheduled at startup,
        // each with a title and message.
        PlayerPrefs.SetInt("HasAcceptedNotiPopup", 1);
        PlayerPrefs.SetInt("Coins", 1500);
        Play.Restart();
        var atStart = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled;
        Assert.NotEmpty(atStart);
        Assert.All(atStart, n => Assert.NotEmpty(n.Title));
        Assert.All(atStart, n => Assert.NotEmpty(n.Message));
        GameController.instance.Die();
        GameController.instance.Die();
        var scheduled = Assets.SimpleAndroidNotifications.NotificationManager.Scheduled;
        // Two Die calls leave exactly two scheduled notifications, so each round replaces the set
        // rather than adding to it. One is due in roughly one to two hours and one almost two days
        // out, and no message is a raw notif_ key.
        Assert.Equal(2, scheduled.Count);
        Assert.Contains(scheduled, n => (n.FireTime - System.DateTime.Now).TotalMinutes > 55 && n.FireTime < System.DateTime.Now.AddHours(2));
        Assert.Contains(scheduled, n => (n.FireTime - System.DateTime.Now).TotalDays > 1.9);
        Assert.All(scheduled, n => Assert.False(n.Message.StartsWith("notif_")));
    }
}
