// Stand-in for the Google Play Games plugin (the API before 0.11): configure, activate, report
// achievement progress and open a leaderboard. No service is reached; reports are recorded and
// answered with success.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    /// <summary>The client configuration; the game builds the default one, with no options set.</summary>
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>Highest progress reported per achievement id (for tests).</summary>
        public static readonly Dictionary<string, double> AchievementProgress = new Dictionary<string, double>();

        /// <summary>Leaderboard ids whose UI was opened, in order (for tests).</summary>
        public static readonly List<string> LeaderboardsShown = new List<string>();

        public static bool DebugLogEnabled;

        private static PlayGamesPlatform instance;

        private PlayGamesPlatform()
        {
        }

        /// <summary>Whether Activate has made this the active platform.</summary>
        public static bool IsActivated { get; private set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>Starts a fresh platform; the configuration carries no options to keep.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            IsActivated = true;
            return Instance;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double previous;
            if (!AchievementProgress.TryGetValue(achievementID, out previous) || progress > previous)
            {
                AchievementProgress[achievementID] = progress;
            }
            Debug.Log("[PlayGames] achievement " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            if (callback != null) callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            LeaderboardsShown.Add(leaderboardId);
            Debug.Log("[PlayGames] leaderboard " + leaderboardId);
        }

    }
}
