// Stands for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms). No account is signed in
// here: authentication reports failure, score reports fail, loads return nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement { string id { get; } double percentCompleted { get; } }
    public interface IScore { string leaderboardID { get; } long value { get; } }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
    }

    // The platform in use before any other is activated, and the base of the services that plug in.
    public class Local : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public bool authenticated { get; private set; }
        protected virtual string ServiceName => "Local";

        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = false;
            callback?.Invoke(false, ServiceName + ": no account is signed in on this device");
        }
        public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(authenticated);
        public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) => callback?.Invoke(new IScore[0]);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;
        public static ISocialPlatform Active { get => active ??= new Local(); set => active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
    }
}
