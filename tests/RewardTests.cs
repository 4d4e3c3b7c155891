/*
 * Drives the game through the Play script harness to check the reward features: spending 1000
 * coins to unlock a random character, the rarity roll behind it, the ad-paid reroll, the jackpot
 * multiplier every fifth round, the spin wheel and the tappable bonus animal. Each test starts a
 * fresh game with Play.Start. Saved values go into PlayerPrefs before Play.Restart, so the
 * restarted game reads them. Tests then alternate scripted input with assertions on static game
 * state and UI text. AdManager.Outcome and AdManager.Available choose how the next ad resolves, so
 * they are set before the click that shows an ad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Unlock for coins, the jackpot, the spin wheel and the bonus animal.</summary>
public class RewardTests
{
    /// <summary>
    /// One scripted round from the start screen. A 40-frame hold is a full jump and 30 frames let
    /// it land. A 20-frame hold is then a short hop into the gap, and 210 frames cover the death
    /// and the move to end of round. The gap test in RoundTests splits those 210 frames as 60 until
    /// the player is dead and 150 until the end-of-round state.
    /// </summary>
    const string Round = "hold 40;frames 30;hold 20;frames 210";

    /// <summary>
    /// The coin balance is written between Start and Restart so the restarted game loads it; the
    /// seed only reaches Play.Start.
    /// </summary>
    static void StartWithCoins(int coins, int seed = 1)
    {
        Play.Start(seed);
        PlayerPrefs.SetInt("Coins", coins);
        Play.Restart();
    }

    static void ToEndOfRound()
    {
        // PlayButton first moves from the menu to the start of round; the state assertion guards
        // every test that relies on the end-of-round screen.
        Play.Run("click PlayButton;" + Round);
        Assert.Equal(GameStates.EOR, GameController.currentState);
    }

    /// <summary>
    /// Skin entry for whichever character id CharacterReroll.Id holds, read after each unlock or
    /// reroll to see what was revealed.
    /// </summary>
    static GameSkin Revealed { get { return PlayerController.instance.skinInfo[CharacterReroll.Id]; } }

    static bool Interactable(string button) { return Play.Find(button).GetComponent<Button>().interactable; }

    /// <summary>
    /// Backdates the last spin by a minute, which the tests use to make the wheel spinnable again.
    /// </summary>
    static void SpinReady() { SpinWheel.LastSpin = DateTime.Now.AddMinutes(-1); }

    /// <summary>
    /// The reel text has two leading characters before the number; Substring(2) drops them before
    /// parsing, so a reel ending in "10" yields 10.
    /// </summary>
    static int Multiplier(string reel) { return int.Parse(Play.Text(reel).Substring(2)); }

    // ---------------------------------------------------------------- unlock for coins

    [Fact]
    public void UnlockingForCoinsRevealsACharacterAndEquipNowPlaysWithIt()
    {
        // 1000 is the exact price expected to be deducted below, so the balance after purchase is
        // the round's own coins.
        StartWithCoins(1000);
        ToEndOfRound();
        int coins = GameController.instance.CoinParam;
        Assert.True(Interactable("UnlockButton"));
        // 150 frames let the reveal play, so the panel, spawned model and box animation exist
        // before they are checked.
        Play.Run("click UnlockButton;frames 150");
        Assert.Equal(coins - 1000, GameController.instance.CoinParam);
        Assert.NotNull(Play.Find("RewardPanel"));
        GameSkin skin = Revealed;
        int id = CharacterReroll.Id;
        Assert.Equal(RarityLevel.COMMON, skin.rarity);
        Assert.Equal(skin.name, Play.Text("RewardName"));
        // The spawned model is an instance of the skin's player1Model, so it is matched by Unity's
        // "(Clone)" name suffix.
        Assert.Contains(RewardMeshSpawner.instance.GetComponentsInChildren<Transform>(), t => t.name == skin.player1Model.name + "(Clone)");
        Assert.True(Play.Find("RewardBox").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BoxSpin"));
        Assert.False(Interactable("UnlockButton"));

        Play.Run("click EquipNowButton");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.Null(Play.Find("RewardPanel"));
        Assert.Equal(id, PlayerController.currentSkin);
        Assert.Contains(skin.name, PlayerPrefs.GetString("Players"));
        // Restarting reloads saved state, which shows the unlock was persisted and not only held
        // in memory.
        Play.Restart();
        Assert.Contains(skin.name, SkinManager.unlockedCharacters);
        ToEndOfRound();
        Assert.Equal(2, EndOfRound.characterUnlocks);
        Play.NoErrors();
    }

    [Fact]
    public void TheRarityRollIsGatedByUnlocksSoFarAndFallsThroughEmptyRarities()
    {
        // Rolls below pass true, and the balance is later checked to still be 0, so these calls
        // charge nothing.
        StartWithCoins(0);
        ToEndOfRound();
        PlayerController pc = PlayerController.instance;
        // Runs 150 rolls and collects the rarities seen. characterUnlocks is reset before every
        // roll so each roll sees the same unlock count. With 150 draws, an allowed but uncommon
        // rarity is very likely to show up.
        Func<int, HashSet<RarityLevel>> rolls = unlocks =>
        {
            HashSet<RarityLevel> seen = new HashSet<RarityLevel>();
            for (int i = 0; i < 150; i++)
            {
                EndOfRound.characterUnlocks = unlocks;
                EndOfRound.instance.UnlockRandomCharacter(true);
                seen.Add(Revealed.rarity);
            }
            return seen;
        };
        // Gating as asserted: 0 unlocks gives commons only, 2 adds uncommon, 4 adds rare, and 5
        // can reach epic.
        Assert.Equal(new[] { RarityLevel.COMMON }, rolls(0));
        Assert.Equal(new[] { RarityLevel.COMMON, RarityLevel.UNCOMMON }, rolls(2).OrderBy(r => r));
        Assert.Equal(new[] { RarityLevel.COMMON, RarityLevel.UNCOMMON, RarityLevel.RARE }, rolls(4).OrderBy(r => r));
        Assert.Contains(RarityLevel.EPIC, rolls(5));
        Assert.Equal(0, GameController.instance.CoinParam);

        // One common id is kept so it can be put back. The pools are then emptied from the bottom
        // up to show that an empty rarity falls through to the next one up.
        int common = pc.commons[0];
        pc.commons.Clear();
        Assert.Equal(new[] { RarityLevel.UNCOMMON }, rolls(0));
        pc.uncommons.Clear();
        Assert.Equal(new[] { RarityLevel.RARE }, rolls(0));
        pc.rares.Clear();
        // With commons, uncommons and rares emptied, 20 rolls all reveal Phoenix.
        Assert.Equal(new[] { "Phoenix" }, Enumerable.Range(0, 20).Select(i => { EndOfRound.instance.UnlockRandomCharacter(true); return Revealed.name; }).Distinct());

        // With only the restricted epic left there is nothing to unlock; an epic prize with only a
        // common left falls through to it.
        pc.epics.RemoveAll(id => pc.skinInfo[id].name != "Dragon");
        EndOfRound.instance.UnlockRandomCharacter(true);
        // The roll leaves the epic pool as it was, with Dragon still its single entry.
        Assert.Equal("Dragon", pc.skinInfo[Assert.Single(pc.epics)].name);
        pc.commons.Add(common);
        pc.epics.Clear();
        // Unlock(EPIC) with an empty epic pool falls back to the restored common id.
        pc.Unlock(RarityLevel.EPIC);
        Assert.Equal(common, CharacterReroll.Id);
        Play.NoErrors();
    }

    [Fact]
    public void UnlockSaysSoWhenCoinsAreShortOrNothingIsLeft()
    {
        // 300 coins plus one round's earnings stays under the 1000 price, so the button is
        // disabled.
        StartWithCoins(300);
        ToEndOfRound();
        Assert.False(Interactable("UnlockButton"));
        int coins = GameController.instance.CoinParam;
        // Called without the flag, the price is checked. The popup and valRemaining both give the
        // shortfall: for example, 320 coins gives 680.
        EndOfRound.instance.UnlockRandomCharacter();
        Assert.Equal("You need " + (1000 - coins) + " More coins to unlock a new character", Play.Text("PopupText"));
        Assert.Equal(1000 - coins, EndOfRound.valRemaining);
        Assert.Equal(coins, GameController.instance.CoinParam);
        Assert.Null(Play.Find("RewardPanel"));

        Play.Restart();
        // After the U key, the restarted game reports nothing left to unlock, even with 1000
        // coins.
        Play.Run("key U");
        PlayerPrefs.SetInt("Coins", 1000);
        Play.Restart();
        ToEndOfRound();
        Play.Run("click UnlockButton");
        Assert.Equal("There are no more characters to unlock.", Play.Text("PopupText"));
        Assert.Null(Play.Find("RewardPanel"));
        // At least 1000 coins remain, so nothing was charged when nothing was left.
        Assert.True(GameController.instance.CoinParam >= 1000);
        // The spin wheel is blocked by the same message and never opens.
        Play.Run("click OkayButton;click SpinWheelButton");
        Assert.Equal("There are no more characters to unlock.", Play.Text("PopupText"));
        Assert.Null(Play.Find("SpinWheel"));
        Play.NoErrors();
    }

    [Fact]
    public void RerollPicksADifferentCharacterOnlyForAWatchedAd()
    {
        // 2000 coins leaves enough after the first purchase for the later UnlockButton click.
        StartWithCoins(2000);
        ToEndOfRound();
        Play.Run("click UnlockButton;frames 150");
        string first = Revealed.name;
        // Skipped and failed ads each show their own popup and keep the first character.
        // OkayButton dismisses each popup before the next click.
        AdManager.Outcome = AdManager.VideoOutcome.Skipped;
        Play.Run("click RerollButton");
        Assert.Equal("No reward given because ad was skipped", Play.Text("PopupText"));
        AdManager.Outcome = AdManager.VideoOutcome.Failed;
        Play.Run("click OkayButton;click RerollButton");
        Assert.Equal("Network Error: \nContent not available", Play.Text("PopupText"));
        Assert.Equal(first, Revealed.name);

        AdManager.Outcome = AdManager.VideoOutcome.Completed;
        Play.Run("click OkayButton;click RerollButton;frames 150");
        string second = Revealed.name;
        // Only a completed ad rerolls, and the new pick differs from the first one.
        Assert.NotEqual(first, second);
        Assert.Equal(second, Play.Text("RewardName"));
        Play.Run("click AwesomeButton");
        Assert.Null(Play.Find("RewardPanel"));
        Assert.Contains(second, SkinManager.unlockedCharacters);
        // Only the rerolled character is kept; the first reveal is not added to the unlocked set.
        Assert.DoesNotContain(first, SkinManager.unlockedCharacters);

        // With ads unavailable, the next reveal shows no reroll button at all.
        AdManager.Available = false;
        Play.Run("click UnlockButton");
        Assert.Null(Play.Find("RerollButton"));
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- jackpot

    [Fact]
    public void EveryFifthRoundAWatchedAdMultipliesTheRoundsCoins()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // Rounds one to four leave the jackpot disabled; a tap and 5 frames start each next round.
        for (int round = 1; round < 5; round++)
        {
            Play.Run(Round);
            Assert.False(Interactable("JackpotButton"));
            Play.Run("tap;frames 5");
        }
        // A coin placed at this point on the first jump's arc ensures the fifth round collects
        // something.
        PoolManager.GetGameObject(GameController.instance.PlatformCoin, new Vector3(2.2f, 3.6f, 0f), null);
        Play.Run(Round);
        Assert.True(Interactable("JackpotButton"));
        int collected = PlayerController.instance.coinsCollectedThisRound;
        int coins = GameController.instance.CoinParam;
        Play.Run("click JackpotButton");
        Assert.Equal(collected.ToString(), Play.Text("CollectedCoins"));
        Play.Run("click JackpotYes");
        // Reel2 holds the applied multiplier. With 3 coins collected and a multiplier of 5, the
        // panel shows 15, but the balance rises by only 12, because the 3 coins were already
        // counted.
        int m = Multiplier("Reel2");
        Assert.Equal((collected * m).ToString(), Play.Text("JackpotCoins"));
        Assert.Equal(coins + collected * (m - 1), GameController.instance.CoinParam);
        // The three reels show three different values.
        Assert.Equal(3, new[] { Multiplier("Reel1"), m, Multiplier("Reel3") }.Distinct().Count());
        Assert.False(Interactable("JackpotButton"));
        Play.Run("click JackpotClose;tap;frames 5");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        // The counter is back at 5 once the jackpot is spent.
        Assert.Equal(5, PlayerPrefs.GetInt("JackpotTurns"));
        Play.NoErrors();
    }

    [Fact]
    public void TheJackpotMultipliesTheRoundsCoinsAndASkippedAdGivesNothing()
    {
        Play.Start();
        // Four rounds played and one turn left make the next end of round a jackpot round without
        // playing four rounds.
        PlayerPrefs.SetInt("RoundsPlayed", 4);
        PlayerPrefs.SetInt("JackpotTurns", 1);
        Play.Restart();
        ToEndOfRound();
        // With no coins collected, the button gives the earn-coins popup instead of opening the
        // panel.
        PlayerController.instance.coinsCollectedThisRound = 0;
        Play.Run("click JackpotButton");
        Assert.Equal("Earn coins during a round to spin the Wheel!", Play.Text("PopupText"));
        Assert.Null(Play.Find("JackpotPanel"));

        PlayerController.instance.coinsCollectedThisRound = 7;
        int coins = GameController.instance.CoinParam;
        AdManager.Outcome = AdManager.VideoOutcome.Skipped;
        // A skipped ad pays nothing and leaves the middle reel empty; a failed ad is then expected
        // to show no popup.
        Play.Run("click OkayButton;click JackpotButton;click JackpotYes");
        Assert.Equal("No reward given because ad was skipped", Play.Text("PopupText"));
        Assert.Equal(coins, GameController.instance.CoinParam);
        Assert.Equal("", Play.Text("Reel2"));
        AdManager.Outcome = AdManager.VideoOutcome.Failed;
        Play.Run("click JackpotYes");
        Assert.Null(Play.Find("Popup"));
        Assert.Equal(coins, GameController.instance.CoinParam);

        // Calls the reveal directly 30 times to sample the multipliers 2, 3, 5 and 10, checking
        // the payout each time.
        for (int i = 0; i < 30; i++)
        {
            coins = GameController.instance.CoinParam;
            int collected = PlayerController.instance.coinsCollectedThisRound;
            EndOfRound.instance.createJackpotIllusion();
            int m = Multiplier("Reel2");
            Assert.Contains(m, new[] { 2, 3, 5, 10 });
            Assert.Equal((collected * m).ToString(), Play.Text("JackpotCoins"));
            Assert.Equal(coins + collected * (m - 1), GameController.instance.CoinParam);
            Assert.Equal(3, new[] { Multiplier("Reel1"), m, Multiplier("Reel3") }.Distinct().Count());
        }
        // Two Escape presses are expected to close the panel and the end-of-round screen, landing
        // at the start of round.
        Play.Run("key Escape;key Escape;frames 2");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.Equal(5, PlayerPrefs.GetInt("JackpotTurns"));
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- spin wheel

    [Fact]
    public void ASpinForAnAdGivesTheEpicFirstAndCountsDownToTheNext()
    {
        Play.Start();
        Play.Run("click PlayButton;click SpinButton");
        Assert.NotNull(Play.Find("SpinWheel"));
        // The prize appears between 110 and 140 frames after the spin starts.
        Play.Run("click SpinNowButton;frames 110");
        Assert.Null(Play.Find("Prize"));
        Play.Run("frames 30");
        Assert.NotNull(Play.Find("Prize"));
        Assert.True(Play.Find("PrizeEpicEffect").GetComponent<ParticleSystem>().isPlaying);
        // The prize must rest at one of two angles, -135 or -315 degrees, which localEulerAngles
        // reports as 225 or 45.
        Assert.Contains(Mathf.RoundToInt(Play.Find("Prize").transform.localEulerAngles.z), new[] { 360 - 135, 360 - 315 });
        Play.Run("frames 200");
        Assert.Null(Play.Find("SpinWheel"));
        Assert.Equal("Phoenix", Play.Text("RewardName"));
        // A normalizedTime of exactly 1 means the box clip is shown at its end rather than
        // playing.
        Assert.Equal(1f, Play.Find("RewardBox").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
        // Right after a spin, the wheel is on cooldown and its button is gone.
        Assert.Null(Play.Find("SpinButton"));
        Play.Run("click AwesomeButton;click DenyNotificationsButton");
        Assert.Contains("Phoenix", SkinManager.unlockedCharacters);

        Play.Run(Round);
        // After one round the timer must read between 00:01 and 00:15 in this two-field format.
        Assert.Matches("^00:(0[1-9]|1[0-5])$", Play.Text("SpinTimer"));
        Play.Run("click SpinWheelButton");
        Assert.StartsWith("Spin 'N' Win unlocks again in 00:00:", Play.Text("PopupText"));
        Assert.Null(Play.Find("SpinWheel"));
        Play.NoErrors();
    }

    [Fact]
    public void SpinsGiveTheEpicThenTheRareTwiceThenWeightedAndNeedAWatchedAd()
    {
        // The fourth spin's 250-coin result is asserted under seed 3.
        Play.Start(3);
        Play.Run("click PlayButton");
        SpinWheel wheel = MonkeyUIController.instance.spinWheel;
        AdManager.Outcome = AdManager.VideoOutcome.Skipped;
        Play.Run("click SpinButton;click SpinNowButton");
        Assert.Equal("No reward given because ad was skipped", Play.Text("PopupText"));
        AdManager.Outcome = AdManager.VideoOutcome.Failed;
        Play.Run("click OkayButton;click SpinNowButton");
        Assert.Equal("Network Error: \nContent not available", Play.Text("PopupText"));
        // Neither the skipped nor the failed ad uses up the spin: the wheel stays ready and
        // NumSpins stays 0.
        Assert.True(wheel.Ready);
        Assert.Equal(0, PlayerPrefs.GetInt("NumSpins"));

        AdManager.Outcome = AdManager.VideoOutcome.Completed;
        // The first three paid spins are fixed: epic, then rare twice.
        RarityLevel[] expected = { RarityLevel.EPIC, RarityLevel.RARE, RarityLevel.RARE };
        foreach (RarityLevel rarity in expected)
        {
            Play.Run("click OkayButton;click SpinNowButton;frames 200");
            Assert.False(wheel.Ready);
            Assert.Equal(rarity, Revealed.rarity);
            Play.Run("click AwesomeButton;click DenyNotificationsButton;click RateLaterButton");
            // Between spins the cooldown is backdated and the wheel re-enabled, so the next
            // SpinNowButton click reaches it. The extra clicks above dismiss the reward and the
            // prompts that follow it.
            SpinReady();
            wheel.gameObject.SetActive(true);
        }
        int coins = GameController.instance.CoinParam;
        Play.Run("click SpinNowButton;frames 200");
        // The fourth spin pays 250 coins straight into the balance, without counting them as round
        // coins or opening the reward panel.
        Assert.Equal(coins + 250, GameController.instance.CoinParam);
        Assert.Equal(0, PlayerController.instance.coinsCollectedThisRound);
        Assert.Null(Play.Find("RewardPanel"));
        Assert.Equal(4, PlayerPrefs.GetInt("NumSpins"));

        SpinReady();
        AdManager.Available = false;
        Play.Run(Round + ";click SpinWheelButton");
        // With ads unavailable, the end-of-round wheel button shows a network error instead of the
        // wheel.
        Assert.Equal("Network Error\nTry Again Later", Play.Text("PopupText"));
        Assert.Null(Play.Find("SpinWheel"));
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- bonus animal

    static void TapToucan()
    {
        // Projects the animal's world position to screen coordinates so the tap lands on it.
        Vector3 p = Camera.main.WorldToScreenPoint(JackpotBonus.instance.transform.position);
        Play.Run("tap " + p.x + " " + p.y);
    }

    /// <summary>
    /// Seconds since 1970 in UTC, the form the tests write the Goat preference in.
    /// </summary>
    static int Now() { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

    [Fact]
    public void TappingTheBonusAnimalOffersItsCoinsForAnAd()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // The offer is read before tapping so the popup, the paid amount and the bonus message can
        // all be compared with it.
        int offer = int.Parse(Play.Text("BonusCoins"));
        TapToucan();
        Assert.Equal("Watch an ad for " + offer + " coins?", Play.Text("PopupText"));
        Assert.Equal(GameStates.SOR, GameController.currentState);
        // Player 2 stays at its start of -1.5, so the tap on the animal did not make anyone jump.
        Assert.Equal(-1.5f, Play.Player(2).transform.position.x);
        Assert.Contains("Ad_Goat", AudioController.PlayedIds);
        Play.Run("click YesButton");
        Assert.Equal(offer, GameController.instance.CoinParam);
        Assert.Equal("You got " + offer + " bonus Coins!", Play.Text("PopupText"));
        Assert.Null(Play.Find("Toucan"));
        Play.NoErrors();
    }

    [Fact]
    public void TheBonusAnimalPaysWithinItsRangeOnItsCooldown()
    {
        Play.Start();
        Play.Run("click PlayButton");
        for (int i = 0; i < 40; i++)
        {
            // Setting Goat 121 seconds back ends the cooldown before each Reset, so every draw is
            // a fresh offer, expected within 100 to 499.
            PlayerPrefs.SetInt("Goat", Now() - 121);
            JackpotBonus.instance.Reset();
            Assert.InRange(int.Parse(Play.Text("BonusCoins")), 100, 499);
        }
        // Without another backdate, the next round shows no animal.
        GameController.instance.Die();
        Assert.Null(Play.Find("Toucan"));

        PlayerPrefs.SetInt("Goat", Now() - 121);
        GameController.instance.Die();
        Play.Run("frames 30");
        int goat = PlayerPrefs.GetInt("Goat");
        AdManager.Outcome = AdManager.VideoOutcome.Skipped;
        TapToucan();
        Play.Run("click YesButton");
        Assert.Equal("No reward given because ad was skipped", Play.Text("PopupText"));
        Assert.Equal(0, GameController.instance.CoinParam);
        Assert.Null(Play.Find("Toucan"));
        // A skipped ad leaves the Goat timestamp unchanged.
        Assert.Equal(goat, PlayerPrefs.GetInt("Goat"));
        Play.Run("click OkayButton");

        AdManager.Outcome = AdManager.VideoOutcome.Completed;
        PlayerPrefs.SetInt("Goat", Now() - 121);
        // Even with the cooldown over, no animal appears while ads are unavailable.
        AdManager.Available = false;
        GameController.instance.Die();
        Assert.Null(Play.Find("Toucan"));
        AdManager.Available = true;
        GameController.instance.Die();
        Play.Run("frames 30");
        TapToucan();
        // Ads becoming unavailable after the tap give the try-again popup and no coins.
        AdManager.Available = false;
        Play.Run("click YesButton");
        Assert.Equal("Try again later!", Play.Text("PopupText"));
        Assert.Equal(0, GameController.instance.CoinParam);
        Play.NoErrors();
    }
}
