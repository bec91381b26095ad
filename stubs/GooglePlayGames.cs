// Stands for the Google Play Games plugin (GooglePlayGames, .BasicApi, .BasicApi.SavedGame), a sign-in service
// plugged into Unity's Social API. No account is signed in: sign-in fails, reports call back false, the UIs only log.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        protected override string ServiceName => "Google Play Games";

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
        public bool IsAuthenticated() => authenticated;
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) => callback?.Invoke(authenticated);
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(authenticated);
        public void ShowLeaderboardUI(string leaderboardId) => Debug.Log(ServiceName + ": leaderboard " + leaderboardId + " needs a signed-in account");
        public void ShowAchievementsUI() => Debug.Log(ServiceName + ": achievements need a signed-in account");
    }
}

// Named by a using in src; nothing in them is called.
namespace GooglePlayGames.BasicApi { internal static class Placeholder { } }
namespace GooglePlayGames.BasicApi.SavedGame { internal static class Placeholder { } }
