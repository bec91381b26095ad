using UnityEngine;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;


public class Leaderboards : MonoBehaviour
{
    public static Leaderboards instance;

    public string leaderboardID;

    const string iosLeaderboardID = "lbID";
    string androidLeaderboardID = "LEADERBOARD_ID";

    void Awake( )
    {
        Init( );
    }

    // Sign-in at start is skipped after a failed one; askedFor, the player's request, tries again.
    void Init( bool askedFor = false )
    {
#if UNITY_ANDROID
        leaderboardID = androidLeaderboardID;
#elif UNITY_IOS
		leaderboardID = iosLeaderboardID;
#endif

        GooglePlayGames.PlayGamesPlatform.Activate( );
        instance = this;

        if ( !askedFor && PlayerPrefs.HasKey( "GameCenterFailedAuth" ) ) {
            return;
        }

        Social.localUser.Authenticate( ProcessAuthentication );
    }

    void ProcessAuthentication( bool _success, string _text )
    {
        if ( _success ) {
            Debug.Log( "Authenticated, checking achievements" );

            Social.LoadAchievements( ProcessLoadedAchievements );

            Social.LoadScores( leaderboardID, null );

            PlayerPrefs.DeleteKey( "GameCenterFailedAuth" );

        } else {
            Debug.Log( "Failed to authenticate: " + _text );
            PlayerPrefs.SetInt( "GameCenterFailedAuth", 1 );
        }

    }

    void ProcessLoadedAchievements( IAchievement[] _achievements )
    {
        if ( _achievements.Length == 0 ) {
            Debug.Log( "Error: no achievements found" );
        } else {
            Debug.Log( "Got " + _achievements.Length + " achievements" );
        }
    }

    public void ShowLeaderboards( )
    {
        Debug.Log( "Showing leaderboards - Authentication status: " + Social.localUser.authenticated );
#if UNITY_ANDROID
        if ( GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated( ) ) {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI( androidLeaderboardID );
        } else {
            Init( true );
        }
#else
        Social.ShowLeaderboardUI( );
#endif
    }

    public void PostScore( int _score )
    {
#if UNITY_ANDROID
        if ( GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated( ) ) {
            GooglePlayGames.PlayGamesPlatform.Instance.ReportScore( _score, leaderboardID, HighScoreCheck );
        }
        return;
#endif

        if ( Social.localUser.authenticated ) {
            Social.ReportScore( _score, leaderboardID, HighScoreCheck );
        } else {
            Init( true );
        }
    }

    static void HighScoreCheck( bool _result )
    {
        if ( _result ) {
            Debug.Log( "score submission successful" );
        } else {
            Debug.Log( "score submission failed" );
        }
    }

    public void PostAchievement( Achievement newAchievement, int value = 100 )
    {
        if ( PlayerPrefs.HasKey( "achievement_" + newAchievement.ToString( ) ) ) {
            return;
        }

        string achievementID = string.Empty;

        switch ( newAchievement ) {
            case Achievement.HatchEgg:
                achievementID = "ACHIEVEMENT_ID_HATCH_EGG";
                break;
            case Achievement.EatingFish:
                achievementID = "ACHIEVEMENT_ID_EATING_FISH";
                break;
            case Achievement.Evolve:
                achievementID = "ACHIEVEMENT_ID_EVOLVE";
                break;
            case Achievement.Score100:
                achievementID = "ACHIEVEMENT_ID_SCORE_100";
                break;
            case Achievement.UpgradeTank:
                achievementID = "ACHIEVEMENT_ID_UPGRADE_TANK";
                break;
            case Achievement.FeedFish:
                achievementID = "ACHIEVEMENT_ID_FEED_FISH";
                break;
        }

#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementID, value, (bool success) => {
            if (success)
                PlayerPrefs.SetInt("achievement_" + newAchievement.ToString(), 1);

        });

        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementID, value, (bool success) => { });
        return;
#endif

    }

    public void ShowAchievements( )
    {
#if UNITY_ANDROID
        if ( GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated( ) ) {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI( );
        } else {
            Init( true );
        }
#else
        Social.ShowAchievementsUI( );
#endif
    }
}
