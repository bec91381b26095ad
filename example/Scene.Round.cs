// The round: game controller, input, joystick, the player fish and its camera, the kit streamer with
// its kits (spawners, coins, obstacles, mines, force areas), the enemy pool and every pooled effect,
// the HUD, the end-of-round and pause screens, ads and leaderboards.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>A curve through (time, value) pairs.</summary>
    static AnimationCurve RoundCurve(params float[] tv)
    {
        var c = new AnimationCurve();
        // Values are taken in pairs as keys, and a trailing odd value is ignored: RoundCurve(0, 5,
        // 17, 12) gives keys (0, 5) and (17, 12).
        for (int i = 0; i + 1 < tv.Length; i += 2) c.AddKey(tv[i], tv[i + 1]);
        return c;
    }
    /// <summary>
    /// A particle effect prefab returned as a GameObject, used where a field expects an effect to
    /// spawn.
    /// </summary>
    static GameObject RoundFX(string name) { return Prefab(name, typeof(ParticleSystem)); }
    /// <summary>
    /// Unlike RoundFX, this builds a child object under parent and returns its ParticleSystem
    /// itself.
    /// </summary>
    static ParticleSystem RoundPS(string name, Transform parent) { return Obj(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>(); }

    /// <summary>A fish prefab: a kinematic body on the Food layer tagged Food, its collider, and a rotating art child with a warning.</summary>
    static T RoundFish<T>(string name, int req, int points, float size) where T : Enemy
    {
        var go = Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D));
        go.layer = LayerMask.NameToLayer("Food"); go.tag = "Food";
        go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        go.GetComponent<CircleCollider2D>().radius = size;
        var rot = Obj("Rotation", go.transform, typeof(Animator), typeof(TrailRenderer)).transform;
        var warn = Obj("Warning", rot); warn.SetActive(false);
        var e = go.AddComponent<T>();
        // The swim curve goes 0, 0.5, 0, -0.5, 0 at times 0 to 4, one full swing.
        Set(e, "swimCurve", RoundCurve(0, 0, 1, 0.5f, 2, 0, 3, -0.5f, 4, 0));
        Set(e, "swimSpeed", 1.5f); Set(e, "swimSpeedCurve", new AnimationCurve()); Set(e, "swimRange", 3f);
        Set(e, "playerLevelRequirement", req); Set(e, "m_anim", rot.GetComponent<Animator>());
        Set(e, "deathPFX", RoundFX(name + "_Death")); Set(e, "rotationObj", rot); Set(e, "points", points);
        // Experience rises by 5 per required level: level 4 gives 30, level 8 gives 50.
        e.experienceForEating = 10 + 5 * req; e.warningAudio = "Enemy_Warning";
        Set(e, "warningObjects", new[] { warn }); Set(e, "pfxColours", new PFXColours[0]);
        return e;
    }

    /// <summary>
    /// Prototypes that RoundKit copies into every kit; BuildRound assigns all three before any kit
    /// is made, and RoundKit needs them set.
    /// </summary>
    static Coin roundCoin;
    static GoldFish roundGoldFish;
    static SeaMine roundMine;

    /// <summary>A kit prefab for a stage: sixteen enemy spawners, a gold fish spawner, a coin, a mine, an obstacle and a current.</summary>
    static Kit RoundKit(string name, int[] levels, int[] percents, bool start)
    {
        // The kit's local rectangle is 40 by 40, centred on its origin.
        var kit = Prefab(name).AddComponent<Kit>();
        kit.localRect = new Rect(-20, -20, 40, 40);
        // Each level number is both a bit in the SpawnLevels flags and an index into these arrays,
        // so every entry of levels must be below LEVELCOUNT, and percents needs at least as many
        // entries as levels.
        var setup = new SpawnPercentages { percentArr = new int[SpawnPercentages.LEVELCOUNT], spawnRadiusArr = new float[SpawnPercentages.LEVELCOUNT] };
        for (int i = 0; i < levels.Length; i++)
        {
            // Levels 4, 6 and 8 set bits 16, 64 and 256, giving flags 336.
            setup.levels |= (SpawnLevels)(1 << levels[i]);
            setup.percentArr[levels[i]] = percents[i];
            setup.spawnRadiusArr[levels[i]] = 10f;
        }
        Set(kit, "spawnSetup", setup);
        var t = kit.transform;
        // i % 4 picks the column and i / 4 the row, giving a 4 by 4 grid at -15, -5, 5 and 15 on
        // each axis.
        for (int i = 0; i < 16; i++) // one every 10 units, so that a fish steering at smaller fish finds enough of them
            Obj("EnemySpawner", t, typeof(EnemySpawner)).transform.localPosition = new Vector2(-15 + 10 * (i % 4), -15 + 10 * (i / 4));
        var gold = Obj("GoldFishSpawner", t).AddComponent<GoldFishSpawner>();
        gold.transform.localPosition = new Vector2(0, -8);
        Set(gold, "spawnChance", 30); Set(gold, "prefab", roundGoldFish.gameObject);
        // Start and streamed kits mirror each other: the coin sits at x 4 or -4, the mine at y 3
        // or -3, the wall at y 12 or -12, and the current at y -12 or 12.
        Instantiate(roundCoin.gameObject, t).transform.localPosition = new Vector2(start ? 4 : -4, 0);
        Instantiate(roundMine.gameObject, t).transform.localPosition = new Vector2(-12, start ? 3 : -3);
        var wall = Obj("Obstacle", t, typeof(BoxCollider2D));
        wall.tag = "Obstacle"; wall.transform.localPosition = new Vector2(0, start ? 12 : -12);
        wall.GetComponent<BoxCollider2D>().size = new Vector2(6, 1);
        // The wall's movement curve goes 0, 1, 0 over 4 seconds.
        Set(wall.AddComponent<Obstacle>(), "movementCurve", RoundCurve(0, 0, 2, 1, 4, 0));
        var current = Obj("Current", t).AddComponent<ForceModifier>();
        current.transform.localPosition = new Vector2(12, start ? -12 : 12);
        // A constant upward force of 3 over a 6 by 6 area.
        Set(current, "m_type", ForceType.DirectionalConstant); Set(current, "forceAmount", 3f);
        Set(current, "forceDirection", Vector2.up); Set(current, "effectingArea", new Rect(0, 0, 6, 6));
        return kit;
    }
    /// <summary>
    /// worldPositionStays false keeps the prefab's local placement relative to parent, and the
    /// rename drops the "(Clone)" suffix Unity adds.
    /// </summary>
    static GameObject Instantiate(GameObject prefab, Transform parent) { var c = UnityEngine.Object.Instantiate(prefab, parent, false); c.name = prefab.name; return c; }

    static partial void BuildRound()
    {
        PanelObj(PanelID.FTUE); // the tutorial screen (its manager) comes before the HUD in the hierarchy
        var game = PanelObj(PanelID.Game);

        // Effects and pools
        Add<PFXPool>("PFXPool", null);
        // A trigger collider with a radius of 0.4, worth 1 coin.
        roundCoin = Prefab("Coin", typeof(CircleCollider2D)).AddComponent<Coin>();
        roundCoin.GetComponent<CircleCollider2D>().radius = 0.4f; roundCoin.GetComponent<CircleCollider2D>().isTrigger = true;
        Set(roundCoin, "coinsValue", 1); Set(roundCoin, "coinPFX", RoundFX("CoinPFX"));
        roundGoldFish = RoundFish<GoldFish>("GoldFish", 0, 25, 0.4f);
        Set(roundGoldFish, "fleeDistance", 6f); Set(roundGoldFish, "coinsForEating", 5);
        roundMine = RoundFish<SeaMine>("SeaMine", 0, 0, 0.6f);
        roundMine.explosionPFX = RoundFX("MineExplosion");

        // Requirement 17, 100 points, radius 0.5. The swimSpeed of 12 on the next line replaces
        // the 1.5 that RoundFish set, because it is written later.
        var shooter = RoundFish<ShootingEnemy>("ShootingEnemy", 17, 100, 0.5f);
        // This TrailRenderer sits on the root, besides the one on the Rotation child.
        shooter.gameObject.AddComponent<TrailRenderer>();
        Set(shooter, "artContainer", Obj("Art", shooter.transform)); Set(shooter, "dashDelay", 1.5f); Set(shooter, "swimSpeed", 12f);

        // Enemies by level: name, kind, level requirement
        var kinds = new (string, Type, int)[] {
            ("Minnow", typeof(Enemy), 0), ("Sardine", typeof(Enemy), 1), ("Barracuda", typeof(ChasingEnemy), 2),
            ("Swordfish", typeof(ChargingEnemy), 3), ("Jelly", typeof(EnemyJelly), 4), ("Grouper", typeof(Enemy), 6),
            ("Shark", typeof(ChasingEnemy), 8), ("Marlin", typeof(ChargingEnemy), 10), ("Squid", typeof(EnemyJelly), 12),
            ("Whale", typeof(Enemy), 14), ("Kraken", typeof(ChasingEnemy), 16) };
        var fish = new Enemy[kinds.Length];
        // RoundFish is generic and the kind is only known at run time, so it is found by
        // reflection as a private static method and closed over each kind with MakeGenericMethod.
        // GetMethod by name fails with an ambiguity error if another RoundFish overload is added.
        var make = typeof(Scene).GetMethod("RoundFish", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        for (int i = 0; i < kinds.Length; i++)
        {
            var (n, k, req) = kinds[i];
            // Points are 10 × (req + 1) and radius 0.3 + 0.1 × req: the Shark at level 8 gets 90
            // points and radius 1.1.
            var e = fish[i] = (Enemy)make.MakeGenericMethod(k).Invoke(null, new object[] { n, req, 10 * (req + 1), 0.3f + 0.1f * req });
            if (e is ChasingEnemy) Set(e, "chaseSpeed", 3f);
            if (e is ChargingEnemy) { Set(e, "followPlayerTime", 1f); Set(e, "chargeDelay", 0.5f); Set(e, "chargeSpeed", 10f); Set(e, "accelerationSpeed", 20f); Set(e, "decelerationSpeed", 10f); }
            if (e is EnemyJelly) Set(e, "inRangeKillDelay", 1.5f);
        }
        var pool = Add<EnemyPool>("EnemyPool", null);
        // The pool's data keeps the order of kinds.
        Set(pool, "data", fish); pool.randomiseSwimDirections = true;

        // Kits: one stage every majorTransformationIntervals levels, each with a start kit and a streamed kit
        var stages = new[] { new[] { 0, 1, 2, 3, 4 }, new[] { 4, 6, 8 }, new[] { 8, 10, 12 }, new[] { 12, 14, 16 } };
        var odds = new[] { new[] { 40, 25, 15, 10, 10 }, new[] { 40, 35, 25 }, new[] { 40, 35, 25 }, new[] { 40, 35, 25 } };
        var kits = new PlatformDifficultyContainer[stages.Length];
        for (int s = 0; s < stages.Length; s++)
            kits[s] = new PlatformDifficultyContainer { spawnLevel = s, defaultKit = RoundKit("StartKit" + s, stages[s], odds[s], true), levelKits = new[] { RoundKit("Kit" + s, stages[s], odds[s], false) } };
        Set(Add<KitManager>("KitManager", null), "kits", kits);

        // Game controller, entities, input, ads and leaderboards
        var gc = Obj("GameController", null, typeof(EntityManager)).AddComponent<GameController>();
        Set(gc, "skyboxTransitionTime", 2f); Set(gc, "shootingEnemyPrefab", shooter.gameObject);
        Add<InputHandler>("InputHandler", null).doubleTapTime = 0.3f;
        Add<AdManager>("AdManager", null);
        Add<Leaderboards>("Leaderboards", null);
        var sfs = Add<ShootingFishSpawner>("ShootingFishSpawner", null);
        // Spawn chance keys are 0 at 0, 10 at 30 and 30 at 120, checked every 5 seconds.
        Set(sfs, "shootingFishPrefab", shooter.gameObject); Set(sfs, "spawnChance", RoundCurve(0, 0, 30, 10, 120, 30)); Set(sfs, "spawnCheckIntervals", 5f);

        // The player fish
        var player = Obj("Player", null, typeof(BoxCollider2D)).AddComponent<Player>();
        var pt = player.transform;
        // Move speed keys run from 5 at 0 to 12 at 17.
        Set(player, "acceleration", 4f); Set(player, "moveSpeed", RoundCurve(0, 5, 17, 12));
        Set(player, "stoppingSpeed", 1f); Set(player, "gravity", 10f); player.maxHealth = 100;
        Set(player, "fishValue", RoundCurve(0, 25, 17, 50)); Set(player, "healthDepletionRate", RoundCurve(0, 2, 17, 4));
        Set(player, "healthDepletionOverTimeMult", RoundCurve(0, 1)); Set(player, "healthDepletionLevelUpDelay", 2f);
        Set(player, "rotator", Obj("Rotator", pt).transform);
        Set(player, "aboveWaterSplashPFX", RoundFX("SplashPFX")); Set(player, "deathPFX", RoundFX("DeathPFX"));
        player.evolvePFX = RoundPS("EvolvePFX", pt);
        Set(player, "bubbleTrail", RoundPS("BubbleTrail", pt)); Set(player, "boostPFX", RoundPS("BoostPFX", pt));
        Set(player, "snapRotationThreshold", 90f); Set(player, "levelUpHealthRestorePercentage", 50f);
        Set(player, "playerMat", new Material((Shader)null) { name = "PlayerMat" });
        Set(player, "lowHealthFlash", RoundCurve(0, 0, 0.5f, 1, 1, 0)); Set(player, "boost", RoundCurve(0, 1, 0.5f, 2, 1, 1));
        Set(player, "MoveSpeedTransitionRate", 2f);
        var xp = new float[36];
        // Eighteen keys at i = 0 to 17, each worth 50 × i × (i + 1): 0, 100, 300 up to 15300 at
        // 17. The 36 slots hold exactly these pairs.
        for (int i = 0; i < 18; i++) { xp[2 * i] = i; xp[2 * i + 1] = 50 * i * (i + 1); }
        player.experienceCurve = RoundCurve(xp);

        // The camera rig follows the fish; the camera shakes and zooms inside it
        var rig = Obj("CameraRig", null).AddComponent<StickToOtherTransformsPosition>();
        Set(rig, "transformToFollow", pt);
        // The camera keeps its local offset inside the rig, and an orthographic size of 6 shows 12
        // world units vertically.
        MainCamera.transform.SetParent(rig.transform, false);
        MainCamera.orthographicSize = 6;
        // Being a child of the main camera, the background camera moves with it.
        Obj("BG Camera", MainCamera.transform, typeof(Camera));
        var cam = MainCamera.gameObject.AddComponent<CameraController>();
        Set(cam, "camZoomSpeed", 4f); Set(cam, "camMoveSpeed", RoundCurve(0, 50));

        // HUD: on the Game panel, which is active at load (the fish reads HUD.instance) and switched off after it
        var hud = Add<HUD>("HUD", game);
        var pause = Btn("PauseButton", game, 440, 860, () => hud.Pause(), 140, 140);
        pause.gameObject.AddComponent<BackButton>();
        var bar = Img("XPBar", game, 0, 860, 500, 40); bar.type = Image.Type.Filled;
        var icons = UI("FishIcon", game, -380, 860, 120, 120);
        Set(hud, "expSlider", bar); Set(hud, "fishTransform", icons);
        Set(hud, "fishEatenText", Label("FishEatenText", game, -380, 760, "0", 160));
        Set(hud, "scoreText", Label("ScoreText", game, 0, 780, "", 300));
        // The vignette starts hidden; the HUD gets its object to show.
        var vignette = Img("Vignette", game, 0, 0, 1080, 1920); vignette.gameObject.SetActive(false);
        Set(hud, "vignette", vignette.gameObject); Set(hud, "pauseButton", pause.gameObject);
        var health = Img("HealthBar", game, 0, 800, 500, 30).gameObject.AddComponent<HealthBar>();
        var fill = Img("HealthFill", health.transform, 0, 0, 500, 30); fill.type = Image.Type.Filled;
        Set(health, "fillImage", fill); Set(health, "evolvePFX", RoundPS("EvolvePFX", health.transform));
        var stick = UI("JoyStick", game, -300, -600, 300, 300);
        Img("Background", stick, 0, 0, 300, 300);
        var thumb = Img("Thumb", stick, 0, 0, 120, 120);
        var joy = stick.gameObject.AddComponent<JoyStick>();
        // The thumb is moved within a range of 0.3 from the centre, with the screen position
        // capped at 0.15.
        Set(joy, "foregroundJoystick", thumb.rectTransform); Set(joy, "maxRangeFromCentre", 0.3f); Set(joy, "maxScreenPos", 0.15f);
        Add<PointsPopupPool>("PointsPopupPool", null);
        var popup = UI("PointsPopup", game, 0, 0, 200, 80);
        popup.gameObject.AddComponent<CanvasGroup>();
        Label("Points", popup, 0, 0, "", 200);
        popup.gameObject.AddComponent<PointsPopupNotifier>();
        Add<WarningIconManager>("WarningIconManager", null);
        // The warning icon's container sits on the canvas, not under the Game panel.
        Img("WarningIcon", UI("WarningIcons", Canvas), 0, 0, 100, 100).gameObject.AddComponent<WarningIconNotifier>();
        var intro = Add<IntroSequence>("IntroSequence", null);
        // The intro root is the label object itself, hidden at start, with its Animator added to
        // the same object.
        var introRoot = Label("Intro", game, 0, 300, "Eat smaller fish!", 600).gameObject;
        introRoot.SetActive(false);
        Set(intro, "introRoot", introRoot); Set(intro, "introAnimator", introRoot.AddComponent<Animator>());

        // Pause screen
        var pausePanel = PanelObj(PanelID.Pause);
        var settings = pausePanel.gameObject.AddComponent<Settings>();
        var states = pausePanel.gameObject.AddComponent<GameStateNotifier>();
        LocLabel("PausedText", pausePanel, 0, 300, "Paused", 400);
        var resume = Btn("ResumeButton", pausePanel, 0, 0, () => settings.BackButton(), 400, 160);
        // Resume runs two listeners: closing the settings and setting the state to Game, passed as
        // an int because SetGameState takes one.
        resume.onClick.AddListener(() => states.SetGameState((int)GameStates.Game));
        resume.gameObject.AddComponent<BackButton>();

        // End of round screen
        var eor = PanelObj(PanelID.EOR);
        // Every end-of-round element below is a child of the EOR_UI object rather than of the
        // panel directly.
        var eorUI = Add<EOR_UI>("EOR_UI", eor);
        var e2 = eorUI.transform;
        Set(eorUI, "fishContainer", UI("FishContainer", e2, 0, 400, 400, 400));
        Set(eorUI, "tankButtonCharacterContainer", UI("TankFish", e2, 250, -600, 100, 100));
        var banner = UI("ScoreBanner", e2, 0, 700, 600, 150);
        Set(eorUI, "scoreBanner", banner.gameObject); Set(eorUI, "scoreBannerText", Label("ScoreText", banner, 0, 0, "", 300));
        Set(eorUI, "hiScoreText", Label("HiScoreText", e2, 0, 560, "", 300));
        // The high-score banner shares the score banner's spot and size.
        var hiBanner = UI("HiScoreBanner", e2, 0, 700, 600, 150);
        Set(eorUI, "hiscoreBanner", hiBanner.gameObject); Set(eorUI, "hiScoreBannerText", Label("HiScoreBannerText", hiBanner, 0, 0, "", 300));
        Set(eorUI, "expText", Label("EggXPText", e2, 0, 100, "", 300));
        Set(eorUI, "timeBetweenScoreTicks", 0.01f);
        Set(eorUI, "depleteScaleCurve", RoundCurve(0, 0.5f, 1, 1.5f)); Set(eorUI, "eggExpFillBiasCurve", RoundCurve(0, 0, 1, 1));
        var slider = UI("EggXPBar", e2, 0, 180, 500, 40).gameObject.AddComponent<Slider>();
        Set(eorUI, "expSlider", slider);
        Set(eorUI, "eggProgressAnimator", slider.gameObject.AddComponent<Animator>());
        Set(eorUI, "burstAnimator", Obj("Burst", e2, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>());
        var pfx = UI("EvoPFX", e2, 0, 400, 10, 10);
        Set(eorUI, "evoPFXContainer", pfx); Set(eorUI, "evoPFX", RoundPS("Evo", pfx)); Set(eorUI, "finalEvoPFX", RoundPS("FinalEvo", pfx));
        Btn("RestartButton", e2, 0, -300, () => eorUI.RestartGame(), 400, 160);
        var menu = Btn("MenuButton", e2, -350, -600, () => eorUI.ReturnToMenu(), 200, 140);
        menu.gameObject.AddComponent<BackButton>();
        // The menu button is also the back key action and is handed to EOR_UI as its back button.
        Set(eorUI, "backButton", menu);
        var tank = Btn("TankButton", e2, 0, -600, () => eorUI.ReturnToFishTank(), 200, 140);
        var hatch = Btn("HatchButton", e2, 0, -780, () => eorUI.ReturnToHatch(), 200, 140);
        Set(eorUI, "hatchButton", hatch);
        Btn("CharacterButton", e2, 350, -600, () => eorUI.ReturnToCharacterSelect(), 200, 140);
        // Both notification dots sit at the top right of their button and start hidden.
        var hn = Img("HatchNotification", hatch.transform, 80, 60, 40, 40).gameObject; hn.SetActive(false);
        var tn = Img("TankNotification", tank.transform, 80, 60, 40, 40).gameObject; tn.SetActive(false);
        Set(eorUI, "hatchNotification", hn); Set(eorUI, "fishTankNotification", tn);
    }
}
