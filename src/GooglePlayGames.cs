using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
#endif

#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif

public static class GPGSIds
{
    public const string leaderboard_high_scores = "YOUR_LEADERBOARD_ID";
}



internal interface ISingletonMonoBehaviour
{
    bool isSingletonObject { get; }
}

public interface IRegisteredComponent
{
    Type GetRegisteredComponentBaseClassType();
}
