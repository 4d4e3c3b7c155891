/*
 * Drives the game through Play scripts, which are semicolon-separated commands that click a named
 * object, hold for a count or run frames, and checks the level select and the first challenge
 * level from outside. Saved progress for each challenge type is a PlayerPrefs int named after the
 * type that gives the highest open level, so winning level 1 turns it into 2. A button's active
 * Border marks the current level, and its Animator shows the unlock state.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level select, a challenge level won on the finish line, its reward, retry and quit.</summary>
public class ChallengeTests
{
    /// <summary>
    /// Each jump is a hold of the given length followed by 30 frames before the next command.
    /// </summary>
    static void Jump(int hold) { Play.Run("hold " + hold + ";frames 30"); }

    /// <summary>Player 2 to the first platform, player 1 onto the finish line, player 2 after it.</summary>
    static void PlayLevel1() { Jump(40); Jump(40); Jump(10); }

    static void OpenLevelSelect() { Play.Run("click PlayButton;click ChallengeButton"); }

    static bool Playing(int level, string state)
    {
        return Play.Find("Level" + level + "Button").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    static bool Current(int level) { return Play.Find("Level" + level + "Button").transform.Find("Border").gameObject.activeSelf; }

    [Fact]
    public void WinningLevelOneRevealsTheRewardAndOpensLevelTwo()
    {
        Play.Start();
        OpenLevelSelect();
        Assert.True(Current(1));
        Assert.False(Current(2));
        Play.Run("click Level1Button");
        // With no progress saved, level 1 is open: the challenge screen closes and the counter
        // starts at 0 of 120.
        Assert.Null(Play.Find("ChallengeMode"));
        Assert.Equal("0 / 120", MonkeyUIController.instance.gameUIController.transform.Find("ChallengeProgress").GetComponent<Text>().text);
        PlayLevel1();
        Play.Run("frames 150");
        Assert.NotNull(Play.Find("ChallengeReward"));
        Assert.Equal("Christmas Elves", Play.Text("ChallengeRewardName"));
        Assert.Contains("Christmas Elves", SkinManager.unlockedCharacters);
        Assert.Equal(2, PlayerPrefs.GetInt("FloorIsLavaChallenge"));

        Play.Run("click ChallengeAwesomeButton");
        Assert.Null(Play.Find("ChallengeReward"));
        Assert.True(ChallengeModePrefab.inst == null);
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.True(Current(2));
        Assert.False(Current(1));
        // Button 1's unlock waits: it is still Idle at once and has switched to Unlock after 70
        // frames.
        Assert.True(Playing(1, "Idle"));
        Play.Run("frames 70");
        Assert.True(Playing(1, "Unlock"));
        Play.NoErrors();
    }

    [Fact]
    public void ButtonsFollowTheSavedProgressOfTheirTypeAndTheUnlockPlaysOnce()
    {
        Play.Start();
        // With progress 3, level 1 rests in Unlocked_Idle, level 2 plays its Unlock and level 3 is
        // current, and 3 is stored as the last viewed unlock.
        PlayerPrefs.SetInt("ChristmasChallenge", 3);
        PlayerPrefs.SetInt("FloorIsLavaChallenge", 3);
        Play.Restart();
        OpenLevelSelect();
        Play.Run("frames 70");
        Assert.True(Playing(1, "Unlocked_Idle"));
        Assert.True(Playing(2, "Unlock"));
        Assert.True(Current(3));
        Assert.Null(Play.Find("Timer"));
        Assert.Equal(3, PlayerPrefs.GetInt("FloorIsLavaChallenge_lastViewedUnlock"));

        // Reopening the screen finds that unlock already viewed, so it does not play again.
        Play.Run("click ChallengeBackButton;click ChallengeButton;frames 70");
        Assert.True(Playing(2, "Unlocked_Idle"));

        // From a fresh start only the other type has progress, so level 1 is still current here
        // and clicking the locked level 3 opens no level.
        Play.Start();
        PlayerPrefs.SetInt("ChristmasChallenge", 3);
        OpenLevelSelect();
        Assert.True(Current(1));
        Play.Run("click Level3Button");
        Assert.NotNull(Play.Find("ChallengeMode"));
        Assert.True(ChallengeModePrefab.inst == null);
    }

    [Fact]
    public void ReplayingAPassedLevelGivesNoRewardAndJustQuits()
    {
        Play.Start();
        // Progress 2 marks level 1 as passed, so winning it again gives no reward, keeps the
        // progress at 2 and returns to the challenge screen with Reset shown instead of Retry.
        PlayerPrefs.SetInt("FloorIsLavaChallenge", 2);
        OpenLevelSelect();
        Play.Run("click Level1Button");
        PlayLevel1();
        Play.Run("frames 5");
        Assert.Null(Play.Find("ChallengeReward"));
        Assert.DoesNotContain("Christmas Elves", SkinManager.unlockedCharacters);
        Assert.Equal(2, PlayerPrefs.GetInt("FloorIsLavaChallenge"));
        Assert.True(ChallengeModePrefab.inst == null);
        Assert.NotNull(Play.Find("ChallengeMode"));
        Transform game = MonkeyUIController.instance.gameUIController.transform;
        Assert.True(game.Find("ResetButton").gameObject.activeSelf);
        Assert.False(game.Find("RetryButton").gameObject.activeSelf);
    }

    [Fact]
    public void TheWinNeedsBothPlayersOnTheFinishLineAndComesOnce()
    {
        Play.Start();
        OpenLevelSelect();
        Play.Run("click Level1Button");
        Jump(40);
        Jump(40);
        // Player 1 stands at x 12 while player 2 has not arrived, so neither player is frozen and
        // no reward shows.
        Assert.Equal(12f, Play.Player(1).transform.position.x, 1);
        Assert.False(Play.Player(1).m_rigidBody.isKinematic);
        Assert.Null(Play.Find("ChallengeReward"));

        Jump(10);
        Assert.True(Play.Player(1).m_rigidBody.isKinematic && Play.Player(2).m_rigidBody.isKinematic);
        Assert.NotNull(Play.Find("ChallengeReward"));
        ChallengeModePrefab level = ChallengeModePrefab.inst;
        level.Win();
        Play.Run("frames 2");
        Assert.True(ChallengeModePrefab.inst == level);
        Assert.NotNull(Play.Find("ChallengeReward"));
    }

    [Theory]
    [InlineData(4, false, false)]
    [InlineData(5, true, false)]
    [InlineData(12, true, true)]
    public void FinishingLevelFiveAndTwelveUnlocksTheirAchievements(int level, bool five, bool twelve)
    {
        Play.Start();
        OpenLevelSelect();
        Play.Run("click Level1Button");
        // The level number is changed before Win, so any level can be tried from level 1, and only
        // 5 and 12 report achievements.
        ChallengeModePrefab.inst.levelID = level;
        ChallengeModePrefab.inst.Win();
        Assert.Equal(five, PlayGamesPlatform.AchievementProgress.ContainsKey("ACHIEVEMENT_ID_LEVEL_5"));
        Assert.Equal(twelve, PlayGamesPlatform.AchievementProgress.ContainsKey("ACHIEVEMENT_ID_LEVEL_12"));
    }

    [Fact]
    public void RetryRestartsTheLevelWhileQuitGoesBackToTheEndlessGround()
    {
        Play.Start();
        OpenLevelSelect();
        Play.Run("click Level1Button");
        ChallengeModePrefab level = ChallengeModePrefab.inst;
        Jump(40);
        Assert.Equal("060 / 120", Play.Text("ChallengeProgress"));

        // Retry keeps the same level object, zeroes the score, puts player 2 back at x -1.5, keeps
        // the cave ambience, leaves every endless kit inactive and reports no score.
        Play.Run("click RetryButton");
        Assert.True(ChallengeModePrefab.inst == level && level.gameObject.activeSelf);
        Assert.Equal(0, PlayerController.instance.score);
        Assert.Equal(-1.5f, Play.Player(2).transform.position.x, 2);
        Assert.True(AudioController.IsPlaying("Amb_Cave"));
        Assert.DoesNotContain(Object.FindObjectsOfType<Kit>(), k => k.gameObject.activeInHierarchy);
        Assert.Empty(Social.reportedScores);

        Jump(40);
        // Quit removes the level, swaps the cave ambience for the jungle one and brings the
        // endless kits back, after which the endless game shows Reset and not Retry.
        Play.Run("click QuitButton");
        Assert.True(ChallengeModePrefab.inst == null);
        Assert.False(AudioController.IsPlaying("Amb_Cave"));
        Assert.True(AudioController.IsPlaying("Amb_Jungle"));
        Assert.Contains(Object.FindObjectsOfType<Kit>(), k => k.gameObject.activeInHierarchy);
        Jump(40);
        Assert.NotNull(Play.Find("ResetButton"));
        Assert.Null(Play.Find("RetryButton"));
        Play.NoErrors();
    }
}
