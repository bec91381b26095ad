// The round: start, steer, eat, the world around the fish, coins, death and the end of
// round, pause; then the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Heyzap;
using Xunit;
using C = Inventory.CurrencyTypes;

/// <summary>
/// Each test plays a round on a fresh start, moves the player or places fish, coins and hazards
/// beside it, then checks state, currencies and the shown screen.
/// </summary>
public class RoundTests
{
    static int Get(C c) { return Inventory.Currencies.Get(c); }
    static Vector3 Pos { get { return Player.instance.transform.position; } }

    /// <summary>A fresh start past the tutorial, then the nav bar's play button.</summary>
    static Play Round(string prefs = null)
    {
        // Skips the tutorial, confirms its popup, and taps play.
        var p = new Play(prefs);
        p.Do("tap FTUE_SkipAll", "tap PopupConfirm", "frames 2");
        p.Do("tap PlayButton", "frames 3");
        return p;
    }

    /// <summary>The round ends as the player's death would end it; returns what the screen shows.</summary>
    static string Die(Play p, int score)
    {
        // Setting the score before dying makes the end-of-round figures predictable.
        Inventory.Currencies.Set(C.CurrentScore, score);
        Player.instance.Die();
        // The 2-second wait lets the end-of-round screen come up before "show".
        return p.Do("wait 2", "show");
    }

    /// <summary>A pooled fish of a level, put where the player is about to swim.</summary>
    static Enemy Fish(int level, float dx, float dy)
    {
        // The pool hands out the fish at an offset from the player. It is activated here because
        // the returned object is not assumed to be active.
        var e = EnemyPool.instance.GetEnemy(level, Pos + new Vector3(dx, dy, 0)).GetComponent<Enemy>();
        e.gameObject.SetActive(true);
        return e;
    }

    [Fact]
    public void PlayButtonStartsARound()
    {
        using var p = new Play();
        p.Do("tap FTUE_SkipAll", "tap PopupConfirm", "frames 2");
        Assert.Contains("tap PlayButton: ok", p.Do("tap PlayButton"));
        var show = p.Do("frames 3", "show");
        Assert.Contains("state: Game", show);
        Assert.Contains("Game", show.Split('\n').First(l => l.StartsWith("panels:")));
        Assert.Equal(0, Get(C.CurrentScore));
        // The play tap counts the round. Music is muted during the round while the ambience plays.
        Assert.Equal(1, PlayerPrefs.GetInt("RoundsPlayed"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.True(AudioController.IsPlaying("Ambience"));
        Assert.False(AudioController.IsPlaying("Ambience_Breach"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void TouchAndDragSteerTheFish()
    {
        using var p = Round();
        var start = Pos;
        // Dragging from x 540 to 800 steers right: more than one unit in 30 frames with almost no
        // vertical drift.
        p.Do("touch 540 700", "drag 800 700", "frames 30");
        Assert.True(Pos.x - start.x > 1f, "swims right");
        Assert.True(Mathf.Abs(Pos.y - start.y) < 0.5f);
        var before = Pos.x;
        p.Do("frames 10");
        var fast = Pos.x - before;
        p.Do("release", "frames 30");
        before = Pos.x;
        p.Do("frames 10");
        // After release, the next 10 frames cover under 80% of the held-drag distance.
        Assert.True(Pos.x - before < fast * 0.8f, "slows when released");
        // Holding the drag for 70 frames puts the fish in the boosting state.
        p.Do("touch 540 700", "drag 800 700", "frames 70", "release");
        Assert.Equal(Player.PlayerStates.Boosting, Player.instance.currentState);
    }

    [Fact]
    public void EatingASmallerFishScoresAndABiggerOneKills()
    {
        using var p = Round();
        var minnow = Fish(0, 0, 1.5f);
        // A 250-pixel upward drag swims onto the level-0 fish placed 1.5 units above.
        p.Do("touch 540 700", "drag 540 950", "frames 40");
        Assert.False(minnow.gameObject.activeSelf);
        Assert.Equal(1, Get(C.FishEaten));
        Assert.Equal(10, Get(C.CurrentScore));
        Assert.True(((Image)Get(HUD.instance, "expSlider")).fillAmount > 0f);
        Assert.Contains(Object.FindObjectsOfType<PointsPopupNotifier>(), n => n.textObj.text == "+10");
        Fish(0, 0, 1.5f);
        p.Do("frames 40");
        // The second level-0 fish fills the bar and raises the player to level 1.
        Assert.Equal(1, Player.instance.Level); // two fish of its size fill the bar
        Fish(4, 0, 1.5f);
        p.Do("frames 40");
        // A level-4 fish is bigger and ends the round.
        Assert.Equal(GameStates.EOR, GameController.currentState);
    }

    /// <summary>
    /// Reads a private field through Scene.Get.
    /// </summary>
    static object Get(object o, string f) { return Scene.Get(o, f); }

    [Fact]
    public void KitsAndSpawnersStandAroundTheFish()
    {
        using var p = Round();
        p.Do("frames 10");
        // A round lays out 9 kits, has active enemies, and has at least one spawner that has
        // spawned.
        Assert.Equal(9, Object.FindObjectsOfType<Kit>().Length);
        Assert.True(Enemy.activeEnemies > 0);
        Assert.Contains(Object.FindObjectsOfType<EnemySpawner>(), s => s.IsSpawned);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void SwimmingIntoACoinCollectsIt()
    {
        using var p = Round();
        var coin = Object.FindObjectsOfType<Coin>().OrderBy(c => (c.transform.position - Pos).sqrMagnitude).First();
        // The nearest coin sits 4 units right of the start, so swimming right for 60 frames
        // collects it as 1 coin.
        Assert.Equal(new Vector3(4, 0, 0), coin.transform.position);
        p.Do("touch 540 700", "drag 800 700", "frames 60");
        Assert.False(coin.gameObject.activeSelf);
        Assert.Equal(1, Get(C.Coins));
    }

    [Fact]
    public void StarvingEndsTheRoundAndRestartStartsAgain()
    {
        using var p = Round();
        Inventory.Currencies.Set(C.CurrentScore, 120);
        // 40 seconds without eating ends the round. The set score of 120 becomes both the hi score
        // and the egg XP.
        var show = p.Do("wait 40", "show");
        Assert.Contains("state: EOR", show);
        Assert.Contains("ScoreText=\"120\"", show);
        Assert.Equal(120, Get(C.HiScore));
        Assert.Equal(120, Get(C.EggEXP));
        Assert.Contains("tap RestartButton: ok", p.Do("wait 3", "tap RestartButton"));
        Assert.Contains("state: Game", p.Do("frames 2", "show"));
        Assert.Equal(0, Get(C.CurrentScore));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void PauseAndResume()
    {
        using var p = Round();
        Assert.Contains("tap PauseButton: ok", p.Do("tap PauseButton"));
        Assert.Contains("panels: Pause", p.Do("show"));
        Assert.Equal(GameStates.Pause, GameController.currentState);
        p.Do("tap ResumeButton", "frames 2");
        Assert.Equal(GameStates.Game, GameController.currentState);
        // An app pause then resume leaves the game paused.
        p.Do("pause", "resume");
        Assert.Equal(GameStates.Pause, GameController.currentState);
        Assert.Contains("Pause", p.Do("show"));
        // In a round, Escape resumes instead of opening the quit popup.
        p.Do("frames 30", "key Escape", "frames 2");
        Assert.Equal(GameStates.Game, GameController.currentState);
        Assert.DoesNotContain("popup:", p.Do("show")); // the back key quits only from the menu
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void StatePopGoesBackPastTheStateItLeaves()
    {
        using var p = Round();
        GameController.currentState = GameStates.Pause;
        GameController.PopState();
        Assert.Equal(GameStates.Game, GameController.currentState);
        // A second pop must not return to Pause, the state that was left.
        GameController.PopState();
        Assert.NotEqual(GameStates.Pause, GameController.currentState);
    }

    [Fact]
    public void EatOrDieByLevelRequirement()
    {
        using var p = Round();
        var bigger = Fish(1, 0, 1.5f);
        // The level-1 fish cannot kill here, so the level-0 player meets it and survives without
        // eating it.
        bigger.killsPlayer = false;
        p.Do("touch 540 700", "drag 540 950", "frames 30");
        Assert.True(bigger.gameObject.activeSelf);
        Assert.Equal(GameStates.Game, GameController.currentState);
        // Refilling health brings the player to level 1 with health 50. Then both level-1 fish are
        // eaten, scoring 40 between them.
        Player.instance.Health = Player.instance.maxHealth;
        Assert.Equal(1, Player.instance.Level);
        Assert.Equal(50f, Player.instance.Health);
        var now = Fish(1, 0, 1.5f);
        p.Do("frames 30");
        Assert.False(now.gameObject.activeSelf);
        Assert.False(bigger.gameObject.activeSelf);
        Assert.Equal(40, Get(C.CurrentScore));
        while (Player.instance.Level < 5) Player.instance.Health = Player.instance.maxHealth;
        p.Do("wait 3");
        Assert.All(Object.FindObjectsOfType<Kit>(), k => Assert.Equal(1, k.kitLevel));
        // At level 5, every kit is at kit level 1 and the camera size is near 10.5.
        Assert.Equal(10.5f, Scene.MainCamera.orthographicSize, 1);
        CameraController.instance.SetCurrentOrtho(6); // the size set now is the one kept
        p.Do("frames 30");
        Assert.Equal(6f, Scene.MainCamera.orthographicSize);
        // With moveCam on, setting size 9 moves the camera depth to -750.
        Scene.Set(CameraController.instance, "moveCam", true);
        CameraController.instance.SetCurrentOrtho(9); // the depth follows the size set
        Assert.Equal(-750f, Scene.MainCamera.transform.localPosition.z);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void DeathPathsEndTheRound()
    {
        using var p = Round();
        var mine = Object.FindObjectsOfType<SeaMine>().OrderBy(m => (m.transform.position - Pos).sqrMagnitude).First();
        // The player is placed 1.5 units right of the nearest mine and swims left into it.
        Player.instance.transform.position = mine.transform.position + new Vector3(1.5f, 0, 0);
        Assert.Contains("state: EOR", p.Do("touch 540 700", "drag 300 700", "frames 30", "release", "show"));
        Assert.False(mine.gameObject.activeSelf);
        // The score post at the end of the round tries sign-in and records the failure.
        Assert.Equal(1, PlayerPrefs.GetInt("GameCenterFailedAuth"));
        p.Do("wait 2", "tap RestartButton", "frames 2");
        var wall = Object.FindObjectsOfType<Obstacle>().OrderBy(m => (m.transform.position - Pos).sqrMagnitude).First();
        var y = wall.transform.localPosition.y;
        p.Do("frames 30");
        Assert.NotEqual(y, wall.transform.localPosition.y, 2); // a wall moves up along its curve
        // Placed 2 units below the wall, the player swims up into it.
        Player.instance.transform.position = wall.transform.position + new Vector3(0, -2f, 0);
        Assert.Contains("state: EOR", p.Do("touch 540 700", "drag 540 950", "frames 40", "release", "show"));
        p.Do("wait 2", "tap RestartButton", "frames 2");
        var jelly = Fish(4, 2, 0);
        Assert.Contains("state: Game", p.Do("frames 30", "show"));
        // A level-4 fish 2 units right does not end the round within 30 frames, but has by another
        // 90.
        Assert.Contains("state: EOR", p.Do("frames 90", "show"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void HiScoreIsKeptAndEggXPIsCapped()
    {
        using var p = Round();
        Assert.Contains("HiScoreText=\"300\"", Die(p, 300));
        // Each round's score adds to egg XP. 300 + 100 = 400, and 400 + 900 is capped at 500.
        Assert.Equal(300, Get(C.EggEXP));
        p.Do("tap RestartButton", "frames 2");
        Assert.Contains("HiScoreText=\"300\"", Die(p, 100));
        Assert.Equal(300, Get(C.HiScore));
        Assert.Equal(400, Get(C.EggEXP));
        p.Do("tap RestartButton", "frames 2");
        Die(p, 900);
        Assert.Equal(900, Get(C.HiScore));
        Assert.Equal(500, Get(C.EggEXP));
        Assert.Contains("EggXPText=\"500/500\"", p.Do("show"));
    }

    [Fact]
    public void EndOfRoundButtonsLeadToTheirScreens()
    {
        foreach (var (button, panel) in new[] { ("MenuButton", PanelID.MainMenu), ("TankButton", PanelID.FishTank), ("HatchButton", PanelID.Egg), ("CharacterButton", PanelID.CharacterSelect) })
        {
            using var p = Round();
            Die(p, 50);
            Assert.Contains(": ok", p.Do("tap " + button));
            p.Do("frames 5");
            Assert.Equal(GameStates.Menu, GameController.currentState);
            Assert.True(PanelManager.Instance.IsScreenEnabled(panel), button);
            Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.EOR));
        }
    }

    [Fact]
    public void InterstitialOnlyWhenAllowed()
    {
        // Each tuple gives the interstitial interval, the NoAds flag, the HasFPP flag and whether
        // the ad should show. With a 90-second interval no ad shows; with -1 it shows unless
        // either flag is set.
        foreach (var (interval, noAds, fpp, shown) in new[] { (90f, 0, 0, false), (-1f, 0, 0, true), (-1f, 1, 0, false), (-1f, 0, 1, false) })
        {
            using var p = Round();
            PlayerPrefs.SetInt("NoAds", noAds); PlayerPrefs.SetInt("HasFPP", fpp);
            Scene.Set(Object.FindObjectOfType<AdManager>(), "timeBetweenInterstitials", interval);
            Assert.True(HZInterstitialAd.IsAvailable());
            Die(p, 50);
            // Availability going false is read as the ad having been shown at death.
            Assert.Equal(shown, !HZInterstitialAd.IsAvailable());
            Assert.Contains("tap RestartButton: ok", p.Do("tap RestartButton"));
        }
    }

    [Fact]
    public void VectorSettersChangeTheCallersVector()
    {
        var v2 = Vector2.zero;
        v2.SetX(1);
        var v3 = Vector3.zero;
        v3.SetXY(2, 3);
        // Extension methods can only change the caller's struct if they take it by ref; by value
        // they would change a copy.
        Assert.Equal(new Vector2(1, 0), v2);
        Assert.Equal(new Vector3(2, 3, 0), v3);
    }

    [Fact]
    public void GoldFishGivesCoinsAndCurrentsPush()
    {
        using var p = Round();
        var spawner = Object.FindObjectOfType<GoldFishSpawner>();
        // A gold fish is taken from the pool using the spawner's private prefab and placed 1.2
        // units right of the player. It is then linked to the spawner both ways.
        var gold = ObjectPool.GetObj((GameObject)Scene.Get(spawner, "prefab"), Pos + new Vector3(1.2f, 0, 0));
        Scene.Set(spawner, "myEnemy", gold.GetComponent<GoldFish>());
        gold.GetComponent<GoldFish>().mySpawner = spawner; // as the spawner hands it out
        p.Do("touch 540 700", "drag 800 700", "frames 20", "release");
        Assert.False(gold.activeSelf);
        // Eating the gold fish gives 5 coins.
        Assert.Equal(5, Get(C.Coins));
        // The test uses the current that belongs to the default kit.
        var current = Object.FindObjectsOfType<ForceModifier>().First(m => m.GetComponentInParent<Kit>().defaultKit);
        p.Do("wait 2");
        Player.instance.transform.position = current.transform.position + Vector3.down * 2;
        var x = Pos.x;
        p.Do("frames 60");
        // The current pushes a player placed 2 units below it upward, leaving x unchanged to one
        // decimal place.
        Assert.True(Pos.y > current.transform.position.y - 1.5f, "pushed up: " + Pos);
        Assert.Equal(x, Pos.x, 1);
    }
}
