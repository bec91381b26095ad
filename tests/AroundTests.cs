// Debug aids, version, region, audio per state and the per-frame effects, through the start's scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AroundTests
{
    /// <summary>
    /// Each string that GUI.labels recorded becomes one entry joined by "|". A label that holds a
    /// newline stays a single entry, so two labels read "60.0\n60.0|60.0\n60.0".
    /// </summary>
    static string Labels() => string.Join("|", GUI.labels);

    [Fact]
    public void DebugAids()
    {
        // Play is disposed at the end of the block, and every test here opens its Play with using.
        using var p = new Play();
        // After 0.6 seconds the scene has drawn two labels, and each one holds two lines of
        // "60.0".
        p.Do("wait 0.6");
        Assert.Equal("60.0\n60.0|60.0\n60.0", Labels());
        // Two fingers go down, then a third joins them. The asserts that follow show that this
        // opens the debug panel with the frame rate and the enemy and spawner counts.
        p.Do("touch 100 100 300 100", "touch 100 100 300 100 500 100");
        Assert.StartsWith("FPS: 59.99", Labels());
        Assert.Contains("Active enemies: ", Labels());
        // The label text is matched exactly as the code draws it, including its spelling.
        Assert.Contains("Active Spanwers: ", Labels());
        // Repeating the same two-then-three-finger gesture after a release closes the panel again.
        p.Do("release", "touch 100 100 300 100", "touch 100 100 300 100 500 100", "release");
        Assert.DoesNotContain("FPS:", Labels());
        // The ShootingEnemy count is taken before the key press, so the assert checks that
        // pressing C adds exactly one.
        int shooters = UnityEngine.Object.FindObjectsOfType<ShootingEnemy>().Length;
        p.Do("key C");
        Assert.Equal(shooters + 1, UnityEngine.Object.FindObjectsOfType<ShootingEnemy>().Length);
        // An on-screen warning with a newline is drawn as two separate labels, "fish" and "chips",
        // and its colour is left as yellow.
        new DebugLogging(DebugLogging.DebugTypes.OnScreen).LogWarning("fish\nchips");
        p.Do("frames 1");
        Assert.Contains("fish|chips", Labels());
        Assert.Equal(Color.yellow, GUI.color);
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// Skips the tutorial, confirms its popup and taps Play, then lets three frames run so a round
    /// is under way before the test body starts.
    /// </summary>
    static Play Round()
    {
        var p = new Play();
        p.Do("tap FTUE_SkipAll", "tap PopupConfirm", "frames 2", "tap PlayButton", "frames 3");
        return p;
    }

    [Fact]
    public void VersionRegionAndAudioPerState()
    {
        var culture = CultureInfo.CurrentCulture;
        // Under en-GB the stored region becomes "GB", and that picks the region's links. The
        // finally block restores the old culture even when an assert fails.
        CultureInfo.CurrentCulture = new CultureInfo("en-GB");
        try
        {
            using var first = new Play();
            // The first run only skips the tutorial and quits, so that its prefs file can start
            // the second run past the tutorial.
            first.Do("tap FTUE_SkipAll", "frames 2", "quit");
            using var p = new Play(first.PrefsFile);
            // The version label is built as "v" followed by the bundle version and the build date
            // in parentheses.
            Assert.Contains($"VersionNumber=\"v{CurrentBundleVersion.Version} ({CurrentBundleVersion.BuildDate})\"", p.Do("show"));
            Assert.Equal("GB", PlayerPrefs.GetString("Region"));
            Assert.Equal("https://uk.promo.example/movie", Region.instance.visitWebsiteString);
            Assert.Equal("https://www.youtube.com/watch?v=CPAPzOB2Lbg", Region.instance.viewTrailerString);
            // Menu music and the breach ambience play on the menu, while the in-game "Ambience"
            // stays silent.
            Assert.True(AudioController.IsPlaying("Music_Menu") && AudioController.IsPlaying("Ambience_Breach"));
            Assert.False(AudioController.IsPlaying("Ambience"));
            // Do returns the outcome of each step as text, and ": ok" marks a tap that landed.
            Assert.Contains("tap PauseButton: ok", p.Do("tap PlayButton", "frames 3", "tap PauseButton"));
            Assert.Equal(GameStates.Pause, GameController.currentState);
            Assert.False(AudioController.IsPlaying("Ambience"));
            // Pausing keeps the ambience off and pauses the "Move" audio category. Resuming starts
            // the ambience once two frames have run.
            Assert.True(AudioController.IsCategoryPaused("Move"));
            p.Do("tap ResumeButton", "frames 2");
            Assert.True(AudioController.IsPlaying("Ambience"));
            Assert.Empty(Debug.Errors);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void EffectsRunThroughARoundAndAnEvolution()
    {
        using var p = Round();
        var cam = Scene.MainCamera; var player = Player.instance; var bg = BackgroundParallax.instance;
        // Scene.Get reads a field by its name: one array of background kits per background set.
        var kits = (List<BackgroundKit[]>)Scene.Get(bg, "backgroundkits");
        var rest = cam.transform.localPosition;
        Assert.Equal(6f, cam.orthographicSize);
        Assert.Equal("IntroFlash", WhiteFlash.instance.GetComponent<Animator>().currentState);
        // The player holds a drag to the right for five seconds, long enough to cross into the
        // next background tile.
        p.Do("touch 540 700", "drag 1000 700", "wait 5");
        Assert.True(player.transform.position.x > 20, "swam into the next tile");
        // Kit 4 of set 0, now at grid location x 1, sits at world x 40, and kit 0 has moved to y
        // -40.
        Assert.Equal(1, kits[0][4].location.x);
        Assert.Equal(new Vector3(40, 0, 0), kits[0][4].transform.position);
        Assert.Equal(new Vector3(0, -40, 0), kits[0][0].transform.position);
        // Obstacle local positions are snapshotted here so that faded ones can be compared after
        // the evolution starts.
        var placed = UnityEngine.Object.FindObjectsOfType<Obstacle>().ToDictionary(o => o, o => o.transform.localPosition);
        // Health is refilled to maxHealth before each of five frames, and the next assert expects
        // the player to reach level 5.
        for (int i = 0; i < 5; i++) { player.Health = player.maxHealth; p.Do("frames 1"); }
        Assert.Equal(5, player.Level);
        // During the evolution the camera is shaken off its rest position and one draw call is
        // counted.
        Assert.NotEqual(rest, cam.transform.localPosition);
        Assert.Equal(1, Graphics.drawCalls);
        // At least one obstacle has been faded and moved onto the "BG" layer.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Obstacle>(), e => (bool)Scene.Get(e, "faded") && e.gameObject.layer == LayerMask.NameToLayer("BG"));
        // The background switches to set 1, and every kit in that set is active.
        Assert.Equal(1, (int)Scene.Get(bg, "current"));
        Assert.All(kits[1], k => Assert.True(k.gameObject.activeSelf));
        var size = cam.orthographicSize;
        p.Do("frames 6");
        // Six more frames widen the orthographic size by 0.4, checked to three decimals.
        Assert.Equal(size + 0.4f, cam.orthographicSize, 3);
        // Faded objects move back from where they stood.
        Assert.All(placed.Keys.Where(o => (bool)Scene.Get(o, "faded")), o => Assert.InRange((o.transform.localPosition - placed[o]).magnitude, 0, 3));
        var wave = UnityEngine.Object.FindObjectOfType<EnvironmentWaveSurface>();
        // ToArray copies the points, so the later check compares against this snapshot rather than
        // the live array.
        var edge = wave.GetComponent<EdgeCollider2D>().points.ToArray();
        // Three seconds after release the camera is back at rest with size 10.5. The old set's
        // kits are hidden and no draw calls remain.
        p.Do("release", "wait 3");
        Assert.Equal(rest, cam.transform.localPosition);
        Assert.Equal(10.5f, cam.orthographicSize);
        Assert.All(kits[0], k => Assert.False(k.gameObject.activeSelf));
        Assert.Equal(0, Graphics.drawCalls);
        Assert.NotEqual(edge, wave.GetComponent<EdgeCollider2D>().points);
        // The collider has one point per height-field entry.
        Assert.Equal(wave.heightFieldSize, edge.Length);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void DebugButtonsLogStatesQueueRateUsAndTheConsoleKeepsWhatFits()
    {
        using var p = Round();
        var logs = new List<string>();
        // Only the message text is kept, and the stack trace and log type are ignored.
        Action<string, string, LogType> add = (m, st, t) => logs.Add(m);
        Player.instance.Die();
        // Two seconds after the death are enough to reach the end-of-round state that the logged
        // lines report.
        p.Do("wait 2");
        Debug.LogMessage += add;
        // The handler is attached only around this tap and removed in finally, so the list holds
        // exactly the four state lines in order.
        try { Assert.Contains(": ok", p.Do("tap DebugLogGameState")); } finally { Debug.LogMessage -= add; }
        Assert.Equal(new[] { "Current state: EOR", "Player state: Dead", "EOR UI: True", "Game UI: False" }, logs);
        // Rate-me is reached through settings, and one frame lets the RateUsEnjoy popup appear.
        p.Do("tap MenuButton", "frames 2", "tap SettingsButton", "tap DebugRateMe", "frames 1");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<PopupWindowContainer>(), c => c.popupId == PopupWindowContainer.PopupIDs.RateUsEnjoy);
        p.Do("tap DebugFramerate");
        // The framerate debug button turns the Framerate component off.
        Assert.False(Framerate.Instance.enabled);
        var log = new DebugLogging(DebugLogging.DebugTypes.OnScreen);
        // With 200 lines plus an error, the console holds more than fits on screen.
        for (int i = 0; i < 200; i++) log.Log("line " + i);
        log.LogError("last");
        // A logger of type None draws nothing, so "hidden" never appears.
        new DebugLogging(DebugLogging.DebugTypes.None).Log("hidden");
        p.Do("frames 1");
        var shown = GUI.labels.Where(l => l.StartsWith("line") || l == "last" || l == "hidden").ToList();
        // The number of lines shown is the count of label heights that fit in the screen height
        // less 20, measured at the screen width less 20. The newest line is kept at the end, and
        // because it is an error the colour is red.
        Assert.Equal((int)((Screen.height - 20) / GUI.skin.label.CalcHeight(new GUIContent("line 0"), Screen.width - 20)), shown.Count);
        Assert.Equal("last", shown.Last());
        Assert.Equal(Color.red, GUI.color);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void EffectPropsDoWhatTheirCodeSays()
    {
        using var p = new Play();
        // Returns the first component of type T that is found in the scene.
        T One<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();
        var ray = One<LightRay>().GetComponentInChildren<MeshFilter>().sharedMesh;
        Assert.Equal(new Vector3(11, -40, 0), ray.vertices[3]);
        var line = One<LineRenderer>();
        Assert.Equal(4, line.positionCount);
        // Four points with the first equal to the last give a closed outline.
        Assert.Equal(line.GetPosition(0), line.GetPosition(3));
        var far = One<WaterParalax>().transform; var farAt = far.position;
        var glow = One<Rotator>().transform; var angle = glow.eulerAngles.z;
        // The camera moves by (2, 1), and after a second the far layer has shifted by (-1, -0.2),
        // which is half the x move and a fifth of the y move, in the opposite direction.
        Scene.MainCamera.transform.position += new Vector3(2, 1, 0);
        p.Do("wait 1");
        Assert.Equal(farAt + new Vector3(-1, -0.2f, 0), far.position);
        // The glow turns 15 degrees in that second, and the modulo handles a wrap past 360.
        Assert.Equal((angle + 15) % 360, glow.eulerAngles.z, 1);
        var bubbles = One<PFXPauseResume>().GetComponent<ParticleSystem>();
        Assert.True(bubbles.isPaused);
        p.Do("wait 3.1");
        // The bubbles start paused and are playing after 3.1 more seconds.
        Assert.True(bubbles.isPlaying);
        var flash = WhiteFlash.instance.GetComponent<Image>();
        Assert.False(flash.enabled);
        // The image is enabled on the next frame, and once the 0.5-second flash has passed its
        // alpha is zero.
        WhiteFlash.instance.Flash(0.5f);
        p.Do("frames 1");
        Assert.True(flash.enabled);
        p.Do("wait 0.6");
        Assert.Equal(0f, flash.canvasRenderer.GetAlpha());
        // Flashing with a clear colour leaves the image disabled.
        WhiteFlash.instance.FlashColour(0.5f, Color.clear);
        p.Do("frames 1");
        Assert.False(flash.enabled);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void TheWaveSurfaceLiftsTheFishIntoTheAirWithAPooledSplash()
    {
        using var p = Round();
        // The fish is placed so that dragging it up for a second carries it above y 30.5, and a
        // splash effect from the pool is left playing.
        Player.instance.transform.position = new Vector3(8, 28, 0);
        p.Do("touch 540 700", "drag 540 1000", "wait 1");
        Assert.True(Player.instance.transform.position.y > 30.5f);
        Assert.Contains(PFXPool.instance.GetComponentsInChildren<ParticleSystem>(), s => s.name.StartsWith("SplashPFX") && s.isPlaying);
        Assert.Empty(Debug.Errors);
    }
}
