/*
 * Sets up Google Play Games once per app run and signs the local user in. It also offers a static
 * achievement unlock and a leaderboard view that tries sign-in again first.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameCenterHandler : MonoBehaviour {

    /// <summary>
    /// This flag is static, so later instances, such as one in a reloaded scene, skip the platform
    /// setup.
    /// </summary>
    private static bool init = false;

    // Use this for initialization
    void Start () {

        if (!init)
        {
            init = true;

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();

            Social.localUser.Authenticate(ProcessAuthentication);
        }
	}

    void ProcessAuthentication(bool success)
    {
    }

    /// <summary>
    /// Unlock the achievement with the given ID
    /// </summary>
    /// <param name="achievementID"></param>
    public static void UnlockAchievement(string achievementID)
    {
        // A progress of 100 reports the achievement as fully complete; the callback only logs
        // whether the report succeeded.
        PlayGamesPlatform.Instance.ReportProgress(achievementID, 100, (bool result) =>
        {
            Debug.Log("Achievenemt unlocked: " + result.ToString());
        });

    }
    void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        Social.ReportProgress("Achievement01", 100, result =>
        {
            
        });
    }

    /// <summary>
    /// Lets the player see the leaderboard
    /// </summary>
    public void ShowLeaderBoard()
    {
        // Authenticate reports its result through ProcessAuthentication. The leaderboard opens
        // only if the user already counts as authenticated at the second check; if not, nothing is
        // shown and the call must be made again.
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }

        if (Social.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
        }
    }
}
