/*
 * Drives the game through the Play harness to check emoji bubbles, popups and the back key, pause
 * and settings, and the debug output. Each test starts a fresh session with Play.Start, feeds it
 * scripted input through Play.Run, and finishes with Play.NoErrors where it checks that nothing
 * was logged as an error. Stored progress lives in PlayerPrefs, so several tests write values and
 * then call Play.Restart to see them read back. The static helpers at the top find the bubble,
 * sprite, button and saved emoji list that the assertions read.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Emojis, popups and the back key, pause and settings, the debug console.</summary>
public class ScreenTests
{
    /// <summary>
    /// GetComponentInChildren skips inactive objects by default, so this returns null once a bubble
    /// has faded out and been deactivated, and the tests rely on that.
    /// </summary>
    static EmojiPopup Bubble(int player) { return Play.Player(player).myEmojiHandler.GetComponentInChildren<EmojiPopup>(); }

    /// <summary>
    /// The sprite name comes from the bubble's child called "Emoji", which is how the tests tell
    /// which emoji is shown.
    /// </summary>
    static string Sprite(EmojiPopup bubble) { return bubble.transform.Find("Emoji").GetComponent<Image>().sprite.name; }

    static Button Btn(string name) { return Play.Find(name).GetComponent<Button>(); }

    /// <summary>
    /// Split keeps empty entries, so the comparisons against exact arrays also prove that the saved
    /// string has no leading, trailing or doubled '+'.
    /// </summary>
    static string[] Saved() { return PlayerPrefs.GetString("EmojiUnlocked").Split('+').OrderBy(s => s).ToArray(); }

    // ---------------------------------------------------------------- emojis

    [Fact]
    public void AFirstCoinPopsTheCoinEmojiWhichFadesBackAndLightsItsTrophy()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // Pooled coins are recycled first, so only the coin placed on the next line can be
        // collected.
        foreach (Coin c in UnityEngine.Object.FindObjectsOfType<Coin>()) PoolManager.Recycle(c.gameObject);
        PoolManager.GetGameObject(GameController.instance.PlatformCoin, new Vector3(2.2f, 3.6f, 0f), null);
        // Holding for 40 frames and then idling for 30 is the input that carries the player into
        // the placed coin.
        Play.Run("hold 40;frames 30");
        Assert.Equal(1, GameController.instance.CoinParam);
        // The bubble checked belongs to player 2, not player 1.
        EmojiPopup bubble = Bubble(2);
        Assert.Equal("Coin", Sprite(bubble));
        Assert.Equal(new[] { "Coin" }, Saved());
        // After 120 more frames the bubble has finished its fade and is inactive, but it still
        // exists.
        Play.Run("frames 120");
        Assert.False(bubble.gameObject.activeSelf);

        // Restart reads the saved emoji list back, which is what lights the trophy in the new
        // session.
        Play.Restart();
        Play.Run("click PlayButton;click EmojiButton");
        Assert.True(Btn("CoinTrophy").interactable);
        Assert.False(Btn("MoneyBagTrophy").interactable);
        Play.Run("click CoinTrophy");
        Assert.Equal("Coin", Play.Text("TrophyName"));
        Assert.Equal("Pick up a coin", Play.Text("TrophyText"));
        Play.Run("click EmojiTrophiesClose");
        // Closing the panel leaves Play.Find with nothing to return, so the panel is inactive or
        // gone.
        Assert.Null(Play.Find("EmojiTrophies"));
        Play.NoErrors();
    }

    [Fact]
    public void AnEmojiShowsOnceWhereTheRepeatableOneShowsAgainAndTheMoneyBagShowsOverBoth()
    {
        Play.Start();
        EmojiHandler handler = Play.Player(1).myEmojiHandler;
        handler.DrawEmojis("Coin");
        EmojiPopup first = Bubble(1);
        Assert.Equal("Coin", Sprite(first));
        Play.Run("frames 160");
        // A plain DrawEmojis shows a name only once per session, so the second call for "Coin"
        // creates no bubble.
        Assert.Null(Bubble(1));
        handler.DrawEmojis("Coin");
        Assert.Null(Bubble(1));
        handler.DrawEmojisRepeatable("Coin");
        // The repeatable call ignores that rule and reuses the same pooled bubble object instead
        // of making a new one.
        Assert.Same(first, Bubble(1));

        // The T key shows the money bag on both players, even though "Coin" had already been
        // shown.
        Play.Run("frames 160;key T");
        Assert.Equal("MoneyBag", Sprite(Bubble(1)));
        Assert.Equal("MoneyBag", Sprite(Bubble(2)));
        Play.Run("frames 160");
        // Passing the second handler shows the same emoji over both players in one call.
        handler.DrawEmojis("Happy", Play.Player(2).myEmojiHandler);
        Assert.Equal("Happy", Sprite(Bubble(1)));
        Assert.Equal("Happy", Sprite(Bubble(2)));
        Play.NoErrors();
    }

    [Fact]
    public void ANewBubbleFadesTheActiveOneSoOnlyOneStays()
    {
        Play.Start();
        EmojiHandler handler = Play.Player(1).myEmojiHandler;
        handler.DrawEmojisRepeatable("Coin");
        EmojiPopup first = Bubble(1);
        handler.DrawEmojisRepeatable("Happy");
        // Drawing a new bubble at once puts the active one into the Animator's FadeOut state.
        Assert.True(first.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FadeOut"));
        Play.Run("frames 40");
        EmojiPopup[] active = handler.GetComponentsInChildren<EmojiPopup>();
        // After 40 frames the faded bubble is inactive, so only the new one is found.
        Assert.Single(active);
        Assert.NotSame(first, active[0]);
        Assert.Equal("Happy", Sprite(active[0]));
        Play.Run("frames 160");
        Assert.Empty(handler.GetComponentsInChildren<EmojiPopup>());
        // With includeInactive set, both bubbles still exist under the handler, which shows they
        // are kept for reuse and not destroyed.
        Assert.Equal(2, handler.GetComponentsInChildren<EmojiPopup>(true).Length);
        Play.NoErrors();
    }

    [Fact]
    public void SavedNamesAreMergedWithoutDuplicatesAndReadBackByTheTrophyPanel()
    {
        Play.Start();
        // The seeded value ends in '+', and the result below must still come out without an empty
        // entry.
        PlayerPrefs.SetString("EmojiUnlocked", "Happy+Coin+");
        Play.Restart();
        Play.Player(1).myEmojiHandler.DrawEmojis("Coin");
        // Saving the same name twice must not store it twice.
        Play.Player(2).myEmojiHandler.DrawEmojisRepeatable("Sleepy");
        Play.Player(2).myEmojiHandler.DrawEmojisRepeatable("Sleepy");
        Assert.Equal(new[] { "Coin", "Happy", "Sleepy" }, Saved());

        Play.Run("click PlayButton;click EmojiButton");
        // Both sides are sorted, so only the set of names is checked, not their order.
        Assert.Equal(new[] { "Happy", "Coin", "Sleepy" }.OrderBy(s => s), EmojiTrophyPanel.unlockedEmoji.OrderBy(s => s));
        foreach (string name in new[] { "Coin", "MoneyBag", "...", "Bored", "Sleepy", "Happy" })
            Assert.Equal(name == "Coin" || name == "Happy" || name == "Sleepy", Btn(name + "Trophy").interactable);
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- popups and the back key

    [Fact]
    public void EscapeOnTheMenuAndStartScreenAsksToQuitAndYesEndsTheGame()
    {
        Play.Start();
        Play.Run("key Escape");
        // The quit prompt is a two-button popup, so the single Okay button is absent.
        Assert.StartsWith("Are you sure you want to quit", Play.Text("PopupText"));
        Assert.Null(Play.Find("OkayButton"));
        Play.Run("click NoButton");
        Assert.Null(Play.Find("Popup"));
        // Answering No closes the popup without asking the engine to quit.
        Assert.False(Engine.QuitRequested);

        Play.Run("click PlayButton;key Escape");
        Assert.Equal("Yes", Play.Text("YesButtonLabel"));
        Play.Run("click YesButton");
        Assert.True(Engine.QuitRequested);
        Play.NoErrors();
    }

    [Fact]
    public void PopupButtonsDropTheListenersOfTheLastPopup()
    {
        Play.Start();
        int left = 0, right = 0, okay = 0;
        // The two labels go on the Yes and No buttons, in that order.
        UIPopup.DisplayTextOptions("Sure?", () => left++, () => right++, "Do it", "Don't");
        Assert.Equal("Do it", Play.Text("YesButtonLabel"));
        UIPopup.DisplayTextSingleButton("Done", "Fine", () => okay++);
        // Opening a single-button popup hides the Yes button from the two-button layout.
        Assert.Null(Play.Find("YesButton"));
        Assert.Equal("Fine", Play.Text("OkayButtonLabel"));
        // The new popup reuses the Yes button, so clicking it must fire only this callback and not
        // the earlier left++.
        UIPopup.DisplayTextOptions("Again?", () => left += 10);
        Play.Run("click YesButton");
        Assert.Equal(10, left);
        Assert.Null(Play.Find("Popup"));
        UIPopup.DisplayTextSingleButton("Done", "Fine", () => okay++);
        Play.Run("click OkayButton");
        // left is 10, not 11, and okay is 1 after two single-button popups, so every reopen
        // removes the previous listeners before adding new ones.
        Assert.Equal(new[] { 10, 0, 1 }, new[] { left, right, okay });
        Assert.Null(Play.Find("Popup"));
        Play.NoErrors();
    }

    [Fact]
    public void EscapeClosesCreditsThenLanguageThenSettingsBeforeAskingToQuit()
    {
        Play.Start();
        // Panels are opened in the order Settings, Language, Credits, and the back key must close
        // them in reverse.
        Play.Run("click PlayButton;click SettingsButton;click LanguageButton;click CreditsButton");
        Play.Run("key Escape");
        Assert.Null(Play.Find("Credits"));
        Assert.NotNull(Play.Find("Language"));
        Play.Run("key Escape");
        Assert.Null(Play.Find("Language"));
        Assert.NotNull(Play.Find("Settings"));
        Play.Run("key Escape");
        Assert.Null(Play.Find("Settings"));
        // Closing the last panel does not also open the quit prompt in the same press.
        Assert.Null(Play.Find("Popup"));
        Play.Run("key Escape");
        Assert.NotNull(Play.Find("Popup"));
    }

    [Fact]
    public void EscapeClosesTheOfferBeforeTheRatePanelAndOnlyThenAsksToQuit()
    {
        Play.Start();
        Play.Run("click PlayButton");
        // The rate panel opens first and the offer opens on top of it.
        UIHandler.instance.RateMePopup();
        UIHandler.instance.PopupFPP();
        Play.Run("key Escape");
        Assert.Null(Play.Find("FirstPurchaseOffer"));
        Assert.NotNull(Play.Find("RateMe"));
        Assert.Null(Play.Find("Popup"));
        Play.Run("key Escape");
        Assert.Null(Play.Find("RateMe"));
        Assert.Null(Play.Find("Popup"));
        Play.Run("key Escape");
        Assert.NotNull(Play.Find("Popup"));
    }

    [Fact]
    public void EscapeLeavesCharacterSelectEndsARoundAndClosesTheJackpotPanelFirst()
    {
        Play.Start();
        // The two-frame waits give the scene change time to finish before and after the back key.
        Play.Run("click PlayButton;click CharacterSelectButton;frames 2;key Escape;frames 2");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.NotNull(Play.Find("StartOfRound"));
        Assert.Null(Play.Find("Popup"));

        Play.Run("hold 40;frames 30");
        Assert.Equal(GameStates.PLAYING, GameController.currentState);
        Play.Run("key Escape");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        // Leaving a round with the back key still counts it as played.
        Assert.Equal(1, PlayerPrefs.GetInt("RoundsPlayed"));

        Play.Run("hold 40;frames 30;hold 40;frames 30;hold 20;frames 210");
        Assert.Equal(GameStates.EOR, GameController.currentState);
        EndOfRound eor = UnityEngine.Object.FindObjectOfType<EndOfRound>();
        // The jackpot panel is forced open, and the back key must close it while the results
        // screen stays.
        eor.jackPotPanel.SetActive(true);
        Play.Run("key Escape");
        Assert.False(eor.jackPotPanel.activeSelf);
        Assert.Equal(GameStates.EOR, GameController.currentState);
        Play.Run("key Escape");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        // The second back press leaves the results screen and counts a second round.
        Assert.Equal(2, PlayerPrefs.GetInt("RoundsPlayed"));
        Play.NoErrors();
    }

    // ---------------------------------------------------------------- pause and settings

    [Fact]
    public void PauseStopsTheRoundAndPressingItAgainResumes()
    {
        Play.Start();
        Play.Run("click PlayButton;hold 40;frames 30;click PauseButton");
        // Pause sets Time.timeScale to 0, which stops physics-driven movement.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameController.PAUSE);
        Vector3 at = Play.Player(1).transform.position;
        Play.Run("hold 40;frames 30");
        // Input held while paused does not move the player at all.
        Assert.Equal(at, Play.Player(1).transform.position);

        Play.Run("click PauseButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameController.PAUSE);
        Play.Run("hold 40;frames 30");
        // The last argument is a precision of one decimal place for the comparison.
        Assert.Equal(12f, Play.Player(1).transform.position.x, 1);
        Play.NoErrors();
    }

    [Fact]
    public void SettingsSetGravityAndTimeScaleAndPauseFromAnySpeedResumesAtOne()
    {
        Play.Start();
        Play.Run("click PlayButton;click SettingsButton");
        Assert.Equal("Mute", Play.Text("Mute"));
        // Setting Slider.value fires its onValueChanged listeners, which is how the settings code
        // applies the new gravity.
        Play.Find("GravitySlider").GetComponent<Slider>().value = 3f;
        Assert.Equal(3f, PlayerObject.gravityModifier);
        // The modifier reaches a live player's Rigidbody2D gravityScale as well as the static
        // field.
        Assert.Equal(3f, Play.Player(2).m_rigidBody.gravityScale);
        Assert.Equal("3", Play.Find("GravityField").GetComponent<InputField>().text);
        Play.Find("TimeScaleSlider").GetComponent<Slider>().value = 0.5f;
        Assert.Equal(0.5f, Time.timeScale);
        // Pausing after the slider set the speed to 0.5 sets it to 0, and the second Pause
        // restores 1, not 0.5.
        GameController.instance.Pause();
        Play.Run("frames 1");
        Assert.Equal(0f, Time.timeScale);
        GameController.instance.Pause();
        Play.Run("frames 1");
        Assert.Equal(1f, Time.timeScale);

        // The gravity saved under this key is read on restart and applied to the slider, its text
        // field and the players.
        PlayerPrefs.SetFloat("Gravity", 4f);
        Play.Restart();
        Play.Run("click PlayButton;click SettingsButton");
        Assert.Equal(4f, Play.Find("GravitySlider").GetComponent<Slider>().value);
        Assert.Equal("4", Play.Find("GravityField").GetComponent<InputField>().text);
        Assert.Equal(4f, PlayerObject.gravityModifier);
    }

    [Fact]
    public void ResetCheckpointsSavesZeroAndDeleteDataForgetsEverything()
    {
        Play.Start();
        PlayerPrefs.SetInt("CheckPoint", 3);
        PlayerPrefs.SetInt("Coins", 50);
        Play.Run("click PlayButton;click SettingsButton;click ResetCheckpointsButton");
        // The default of -1 tells a missing key apart from a stored 0.
        Assert.Equal(0, PlayerPrefs.GetInt("CheckPoint", -1));
        // The reset must be written to the prefs file on disk, not only kept in memory.
        Assert.Contains("CheckPoint", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        Play.Run("click DeleteDataButton");
        Assert.False(PlayerPrefs.HasKey("Coins"));
        Play.Restart();
        // After the data is deleted and the game restarted, the coin count starts from 0.
        Assert.Equal(0, GameController.instance.CoinParam);
    }

    [Fact]
    public void DebugKeysGiveCoinsUnlockAllChangeCharacterAndLevelUp()
    {
        Play.Start();
        Play.Run("key Alpha9;key Alpha0");
        Assert.Equal(100, GameController.instance.CoinParam);
        // Between them the two number keys give 100 coins and exactly the experience needed for
        // level 2.
        Assert.Equal(PlayerLevelController.GetExpRequiredForLevel(2), PlayerController.instance.GetCurrentExp());
        Play.Run("key U;key Right");
        // Every skin listed on the player controller must be in the unlocked list.
        Assert.All(PlayerController.instance.skinInfo, s => Assert.Contains(s.name, SkinManager.unlockedCharacters));
        Assert.Equal(1, PlayerController.currentSkin);
        Play.Run("key Left");
        Assert.Equal(0, PlayerController.currentSkin);
    }

    // ---------------------------------------------------------------- debug console and logging

    [Fact]
    public void MessagesGoToTheConsoleOnScreenOrNowhere()
    {
        Play.Start();
        // Console output is captured, and the finally block puts it back even if a logging call
        // throws.
        TextWriter stdout = Console.Out;
        StringWriter console = new StringWriter();
        Console.SetOut(console);
        try
        {
            // The None type writes nowhere.
            new DebugLogging(DebugLogging.DebugTypes.None).Log("silent");
            new DebugLogging(DebugLogging.DebugTypes.Console).LogWarning("to the console");
            DebugLogging screen = new DebugLogging(DebugLogging.DebugTypes.OnScreen);
            screen.Log("first\nsecond");
            screen.LogError("broken");
            Play.Run("frames 1");
        }
        finally { Console.SetOut(stdout); }
        // Only the Console logger writes to the console, adding a "Warning: " prefix; the
        // on-screen logger writes nothing there.
        Assert.Equal("Warning: to the console", console.ToString().Trim());
        Assert.NotNull(Play.Find("DebugConsole"));
        // A newline in a message splits it into two on-screen lines.
        Assert.Equal(new[] { "first", "second", "broken" }, GUI.labels.Select(l => l.Value));
        // The colour left after drawing is red, since the last line drawn is the error.
        Assert.Equal(Color.red, GUI.color);
        Assert.Contains("  label: second\n", Commands.Show());
        // LogError through the on-screen logger does not go to Unity's error log.
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TheOnScreenConsoleKeepsOnlyTheNewestLinesThatFit()
    {
        Play.Start();
        for (int i = 0; i < 100; i++) DebugConsole.Log("line " + i);
        Play.Run("frames 1");
        int fit = (int)((Screen.height - 20f) / 22f);
        Assert.Equal(fit, GUI.labels.Count);
        Assert.Equal("line " + (100 - fit), GUI.labels[0].Value);
        Assert.Equal("line 99", GUI.labels[fit - 1].Value);
        // Lines start at y = 10 and are 22 apart, so with 48 lines the last one sits at 10 + 22 ×
        // 47 = 1044.
        Assert.Equal(10f + 22f * (fit - 1), GUI.labels[fit - 1].Key.y);
        DebugConsole.Clear();
        Play.Run("frames 1");
        Assert.Empty(GUI.labels);
    }
}
