/*
 * Drives the player-controlled fish. Each EntityUpdate tick turns joystick input into velocity
 * through a per-state movement step, then sweeps the collider along that velocity to eat food,
 * cross the water surface, hit obstacles or collect pickups. After the sweep it moves, rotates and
 * scales the art and drains health. Health and Level are linked through their setters: filling
 * health to the maximum during play raises Level and halves health, and the Level setter defers
 * the art swap to UpgradeArt. Touch events charge and release a boost, the currentState setter
 * toggles per-state effects, and health reaching zero reaches Die through the HealthChanged
 * subscriber.
 */
using UnityEngine;

/// <summary>
/// Works as a singleton through the static instance field, which Awake assigns.
/// </summary>
public class Player : Entity {
    public static Player instance;
    /// <summary>
    /// Backing field of currentState. Assigning it directly skips the effect switching that the
    /// property setter performs.
    /// </summary>
    [HideInInspector] public PlayerStates m_currentState;
    /// <summary>
    /// Move has branches for InWater, Frenzy, InAir and Boosting only. EntityUpdate returns early
    /// in Dead, and GameStart gets no movement step.
    /// </summary>
    public enum PlayerStates
    {
        InWater,
        InAir,
        Dead,
        Boosting,
        Frenzy,
        GameStart
    }

    [SerializeField] private float acceleration;
    /// <summary>
    /// Sampled with the player level on the x axis. Start and Restart use its value at 0 as the
    /// initial speed.
    /// </summary>
    [SerializeField] private AnimationCurve moveSpeed;
    [SerializeField] private float stoppingSpeed, gravity;
    public float maxHealth;
    [Tooltip("The value of fish that match your level and that point.")]
    [SerializeField] private AnimationCurve fishValue;
    /// <summary>
    /// healthDepletionRate gives the health lost per second at a given level, and EntityUpdate
    /// multiplies it by dt and hungerMultiplier.
    /// </summary>
    [SerializeField] private AnimationCurve healthDepletionRate, healthDepletionOverTimeMult;
    /// <summary>
    /// Seconds after the last level-up during which EntityUpdate skips the health drain.
    /// </summary>
    [SerializeField] private float healthDepletionLevelUpDelay;
    [SerializeField] private Transform rotator;

    [SerializeField] private Animator m_anim;
    [SerializeField] private GameObject aboveWaterSplashPFX;
    [SerializeField] private TrailRenderer trailRend;
    [SerializeField] private GameObject deathPFX;
    public ParticleSystem evolvePFX;

    public static System.Action OnLevelUp = null;

    [SerializeField] private GameObject frenzyPFXPrefab;
    private ParticleSystem frenzyPFX;
    /// <summary>
    /// Move compares the velocity dot product with 1 - threshold / 90. A threshold of 45 gives 0.5,
    /// the cosine of 60 degrees, so a snap happens once the turn exceeds 60 degrees.
    /// </summary>
    [SerializeField] [Range(0, 180)] private float snapRotationThreshold;   //If angle between wanted velocity and actual velocity is greater than this, snap rotation

    [SerializeField] [Range(0f, 100f)] private float levelUpHealthRestorePercentage;

    [SerializeField] private Material playerMat;
    /// <summary>
    /// Fraction of maxHealth below which UpdatePlayerMat tints the material red and starts the
    /// warning sounds. With 0.25 and maxHealth 100, that means health under 25.
    /// </summary>
    [SerializeField][Range(0f, 1f)] private float flashThreshold = 0.25f;
    [SerializeField] private AnimationCurve lowHealthFlash;
    /// <summary>
    /// Its time axis is the boost duration: Awake stores the time of its last key in
    /// totalBoostTime, and the Boosting branch samples it by elapsed boost time.
    /// </summary>
    [SerializeField] private AnimationCurve boost;
    /// <summary>
    /// Charge that grows while a touch is held, capped at totalBoostTime, and is spent down while
    /// Boosting.
    /// </summary>
    private float currentBoostTime;
    private float currentBoostSpeed = 1f;
    private float totalBoostTime;

    /// <summary>
    /// Set on major transformations and counted down every tick; the health drain only runs once it
    /// reaches zero or below.
    /// </summary>
    private float currentInvincibilityTimer;
    [SerializeField] private float scaleSpeed = 1f, MoveSpeedTransitionRate = 1f, invincibleTransitionTimer = 2f;

    private Vector2 velocity = new Vector2(), joyStickAxis = new Vector2(), wantedVelocity = new Vector2();
    /// <summary>
    /// Cast writes at most eight results per tick into this buffer, so any further contacts that
    /// tick are not handled.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[8];

    private Vector3 scale = new Vector3();
    [HideInInspector] public Vector3 targetScale = new Vector3();   //Target scale for level

    [SerializeField] private int fishRequiredForFrenzy = 10;
    [SerializeField] private float frenzyDepletionTime = 0.5f, frenzyTime = 10f;   //How long it takes for frenzy meter to deplect
    /// <summary>
    /// Must not be zero, because the Level setter takes the new level modulo this value.
    /// </summary>
    public int majorTransformationIntervals = 5;    //How many levels until a major transformation takes place. Default 5 (levels 5,10,15... get major transformation aside from as defined in settings)
    /// <summary>
    /// Multiplier on the wanted velocity while in Frenzy; 1.1 makes the target ten percent faster.
    /// </summary>
    [SerializeField] private float frenzyMoveSpeedPercentage = 1.1f;

    /// <summary>
    /// Move leaves Frenzy for InWater once this is at or below zero. It is not counted down in this
    /// class, and Restart sets it to 0.
    /// </summary>
    [System.NonSerialized] public float currentFrenzyTimer = 0;
    /// <summary>
    /// fishEaten is a lifetime total: Awake loads it from PlayerPrefs and Die writes it back.
    /// </summary>
    private int fishEaten = 0, frenzyEaten = 0;

    private float lastFrenzyUpdateTime = 0;
    /// <summary>
    /// Every assignment undoes the effects of the old state and applies those of the new one, even
    /// when both are the same. Setting Frenzy while already in Frenzy therefore stops and then
    /// restarts frenzyPFX.
    /// </summary>
    public PlayerStates currentState
    {
        get { return m_currentState; }
        set {
            RemoveStateSpecificAttribes(m_currentState);
            SetStateSpecificAttributes(value);
            
            m_currentState = value;
        }
    }

    private float currentHealth, lastLevelUpTime, defaultTrailRendererWidth = 1f, lowHealthFlashTimer = 0;
    public AnimationCurve experienceCurve;

    private Vector3 Vec3One = Vector3.one;
    private float targetTrailRendScale;

    [SerializeField] private ParticleSystem bubbleTrail;
    [SerializeField] private ParticleSystem boostPFX;
    /// <summary>
    /// Handle returned by AudioController.Play in Start; EntityUpdate scales its volume with the
    /// current speed.
    /// </summary>
    private AudioObject movementLoop;
    public int level = 0;   //Default level
    /// <summary>
    /// Highest level the Level setter accepts, taken from the experience curve in Start.
    /// </summary>
    private int levelCap;
    private int experience = 0;

    /// <summary>
    /// Listeners run before currentHealth is updated, so reading Health inside a listener still
    /// returns the old value.
    /// </summary>
    public static System.Action<float, float> OnHealthChanged;  //Invokes oldHealth and new health

    public static System.Action<int> onEXPAdded;

    public float Health
    {
        get { return currentHealth; }
        set
        {
            // Clamping first means any overshoot counts as full. For example, with maxHealth 100,
            // health 95 plus 10 from a fish becomes 100.
            value = Mathf.Clamp(value, 0f, maxHealth);


            // During the Game state, a full bar raises Level and stores half the maximum, so 100
            // becomes 50. When the level is already at the cap, the Level setter ignores the
            // change but health is still halved. Outside the Game state, a full value is stored as
            // is.
            if (value == maxHealth && GameController.currentState == GameStates.Game) //If just leveled up
            {
                Level++;
                value *= 0.5f;
            }

            if (OnHealthChanged != null)
                OnHealthChanged.Invoke(currentHealth, value);

            currentHealth = value;
        }
    }

    public int Level
    {
        get { return level; }
        set
        {

            // Assigning the current level again does nothing, and values above levelCap are
            // rejected without any effect.
            if (value != level)
            {
                if (value > levelCap)
                    return;

                // Posted every time level 5 is reached, including on later runs.
                if(value == 5)
                {
                    Leaderboards.instance.PostAchievement(Achievement.Evolve, 100);
                }

                lastLevelUpTime = GameController.GetGameTime();
                // level still holds the level being left at this point, because it is only
                // assigned further down. When that entry has no evolution effect, the player's own
                // evolvePFX plays instead, and no Level_Up sound is played.
                if (!SettingsContainer.Get.progressionSettings[level].evolutionPFX)
                    evolvePFX.Play();
                else
                {
                    PFXPool.instance.PlayPFX(SettingsContainer.Get.progressionSettings[level].evolutionPFX, m_transform.position, gameObject.layer, transform);
                    AudioController.Play("Level_Up");
                }

                // If a previous swap is still pending because two level-ups came within 0.3
                // seconds, it is completed first. Otherwise previousArtObj would be overwritten
                // and the intermediate art would stay active.
                if (IsInvoking("UpgradeArt")) { UpgradeArt(); CancelInvoke("UpgradeArt"); }
                previousArtObj = artObj;
                artObj = artContainer.GetLevel(value);
                // The new art appears 0.3 seconds after the level change. Until UpgradeArt runs,
                // currentTrailLevel differs from level, so EntityUpdate pauses scale and trail
                // easing.
                Invoke("UpgradeArt", 0.3f);
                level = value;
                CameraController.instance.StartScreenShake(0.5f, 0.25f * cameraShakeMod);
                CameraController.instance.SetTargetOrtho(SettingsContainer.Get.progressionSettings[level].cameraOrthoSize);
                HealthBar.instance.PlayEvolvePFX();
                // With an interval of 5, levels 5, 10 and 15 also fade and respawn level kits,
                // grant invincibleTransitionTimer seconds without drain, shake harder and upgrade
                // the background.
                if (value % majorTransformationIntervals == 0)
                {
                    LevelBasedObject.FadeOut(1f, KitManager.instance.SpawnLeveledUpKits);
                    currentInvincibilityTimer = invincibleTransitionTimer;
                    CameraController.instance.StartScreenShake(1, 0.75f * cameraShakeMod);
                    BackgroundParallax.instance.UpgradeBackgroundkits();

                }

                if(SettingsContainer.Get.progressionSettings[level].skyboxOverride != null)
                    GameController.instance.UpdateSkybox(SettingsContainer.Get.progressionSettings[level].skyboxOverride);

                // Shows the icons for the new level and the one after it.
                HUD.instance.UpdateFishIcon(level, level + 1);

            }

        }
    }
    public int GetLevelCap()
    {
        return levelCap;
    }

    private BoxCollider2D col;
    private Vector2 defaultColliderSize;

    private float oldTrailRendWidth;

    /// <summary>
    /// Caches components, sets the singleton and loads the lifetime fish count before Entity's own
    /// Awake runs. totalBoostTime is the time of the boost curve's last key. frenzyPFX is always
    /// created as a child, from the prefab if one is assigned and otherwise as a bare
    /// ParticleSystem, and it is stopped so it plays only when Frenzy is entered.
    /// </summary>
    protected override void Awake() {
        m_transform = transform;
        instance = this;
        col = GetComponent<BoxCollider2D>();
        fishEaten = PlayerPrefs.GetInt("TotalFishEaten");
        totalBoostTime = boost.keys[boost.length - 1].time;
        frenzyPFX = frenzyPFXPrefab == null ? Instantiate(new GameObject(), transform, false).AddComponent<ParticleSystem>() : Instantiate(frenzyPFXPrefab, transform, false).GetComponent<ParticleSystem>();
        if (frenzyPFX.isPlaying)
            frenzyPFX.Stop();
        Input.multiTouchEnabled = false;

        base.Awake();
    }
    private CharacterArt artContainer;
    private float currentMoveSpeed;

    /// <summary>
    /// Completes the art swap that the Level setter prepared by hiding the previous art. It carries
    /// the old trail width over to the new trail so the width eases instead of jumping, and it
    /// resets the old trail to its default. Scale, collider, camera and the OnLevelUp event then
    /// follow the current level.
    /// </summary>
    private void UpgradeArt()
    {
        float offset = 1f;

        if (previousArtObj != null)
        {
            previousArtObj.artGO.SetActive(false);
            offset = previousArtObj.characterTrail.widthMultiplier;
            previousArtObj.characterTrail.widthMultiplier = defaultTrailRendererWidth;
        }


        artObj.artGO.SetActive(true);
        m_anim = artObj.characterAnimator;
        rotator = artObj.characterRotator;
        trailRend = artObj.characterTrail;
        targetScale = Vec3One * SettingsContainer.Get.progressionSettings[level].scale;
        
        defaultTrailRendererWidth = trailRend.widthMultiplier;

        targetTrailRendScale = defaultTrailRendererWidth * targetScale.x;

        artObj.characterTrail.widthMultiplier = offset;

        CameraController.instance.SetTargetOrtho(SettingsContainer.Get.progressionSettings[level].cameraOrthoSize);
        // Shake strength scales with zoom. An ortho size of 10 against a level 0 size of 5 makes
        // every shake twice as strong.
        cameraShakeMod = SettingsContainer.Get.progressionSettings[level].cameraOrthoSize / defaultCamOrtho;

        // The collider follows the art's authored rectangle times the level scale, so collision
        // size grows with each level.
        col.size = artObj.colliderRect.size * SettingsContainer.Get.progressionSettings[level].scale;
        col.offset = artObj.colliderRect.position;

        // Lets EntityUpdate resume scale and trail easing now that the art matches the level.
        currentTrailLevel = level;

        if (OnLevelUp != null)
            OnLevelUp();
    }

    /// <summary>
    /// Level 0 setup. It also records defaultCamOrtho, the baseline that UpgradeArt divides by to
    /// get cameraShakeMod.
    /// </summary>
    private void InitArt()
    {
        artObj.artGO.SetActive(true);
        m_anim = artObj.characterAnimator;
        rotator = artObj.characterRotator;
        trailRend = artObj.characterTrail;
        targetScale = Vec3One * SettingsContainer.Get.progressionSettings[0].scale;

        HUD.instance.UpdateFishIcons(artContainer);
        HUD.instance.UpdateFishIcon(0, 1);

        defaultCamOrtho = SettingsContainer.Get.progressionSettings[0].cameraOrthoSize;
    }

    /// <summary>
    /// Subscribes to input and joystick events and sets starting health. It then loads the saved
    /// character's art, if any, and starts the movement loop sound.
    /// </summary>
    private void Start() {
        JoyStick.OnAxisChange += ModifyWantedVelocity;
        Health = maxHealth;
        Health = maxHealth * 0.5f;  //Start half way through health for first level
        // The cap is the floored time of the curve's last key; a last key at 20.7 gives a cap of
        // 20.
        levelCap = Mathf.FloorToInt(experienceCurve.keys[experienceCurve.length - 1].time);

        // Subscribed after the initial health writes, so those writes cannot trigger Die.
        OnHealthChanged += HealthChanged;

        currentMoveSpeed = moveSpeed.Evaluate(0f);

        // Touching down resets the charge through StopBoost, holding builds it through
        // UpdateBoost, and lifting launches a boost if the charge is full.
        InputHandler.onTouchUp += StartBoost;
        InputHandler.onTouchPersist += UpdateBoost;
        InputHandler.onTouchDown += StopBoost;

        string selectedChar = PlayerPrefs.GetString("selectedCharacter");
        if (!string.IsNullOrEmpty(selectedChar))
            SetNewArt(CharacterArtLoader.GetArtObj(selectedChar).artObj);
        Init();
        movementLoop = AudioController.Play("Move_Loop");

    }

    /// <summary>
    /// Removes the handlers from the static events so they no longer point at this destroyed
    /// player.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        JoyStick.OnAxisChange -= ModifyWantedVelocity;
        OnHealthChanged -= HealthChanged;
        InputHandler.onTouchUp -= StartBoost;
        InputHandler.onTouchPersist -= UpdateBoost;
        InputHandler.onTouchDown -= StopBoost;
    }

    /// <summary>
    /// With a boost curve 0.5 seconds long, the charge caps after half a second of holding and
    /// boostPFX plays to show it is ready.
    /// </summary>
    private void UpdateBoost()
    {
        currentBoostTime += Time.deltaTime;
        currentBoostTime = Mathf.Min(currentBoostTime, totalBoostTime);

        if (currentBoostTime >= (totalBoostTime - Mathf.Epsilon))
        {
            if (!boostPFX.isPlaying)
                boostPFX.Play();
        }
    }

    /// <summary>
    /// Only a fully charged release while in water starts a boost. Releases in air or in Frenzy do
    /// nothing.
    /// </summary>
    private void StartBoost()
    {
        if (currentState == PlayerStates.InWater && currentBoostTime >= (totalBoostTime - Mathf.Epsilon))
            currentState = PlayerStates.Boosting;
    }

    /// <summary>
    /// Also called from Restart. The charge is cleared even when no boost was active.
    /// </summary>
    private void StopBoost()
    {
        if (currentState == PlayerStates.Boosting)
            currentState = PlayerStates.InWater;
        currentBoostTime = 0f;
    }

    /// <summary>
    /// artObj and previousArtObj point to the same level 0 object, so UpgradeArt hides and then
    /// reactivates it and keeps its current trail width. The camera ortho is then snapped rather
    /// than eased.
    /// </summary>
    private void Init() {
        artObj = artContainer.GetLevel(0);
        InitArt();

        previousArtObj = artObj;
        scale = Vector3.one * SettingsContainer.Get.progressionSettings[0].scale;
        UpgradeArt();
        CameraController.instance.SetCurrentOrtho(SettingsContainer.Get.progressionSettings[0].cameraOrthoSize);

        if (SettingsContainer.Get.progressionSettings[0].skyboxOverride != null)
            GameController.instance.ForceUpdateSkybox(SettingsContainer.Get.progressionSettings[0].skyboxOverride);
        ApplyEvoBuffs();
        AudioController.UnpauseCategory("Move", 0f);
    }

    /// <summary>
    /// Reads the saved evolution level of the selected character. Level 3 or more enables the swim
    /// speed multiplier and level 6 or more the hunger multiplier, so evolution level 4 gets faster
    /// swimming but normal hunger.
    /// </summary>
    public void ApplyEvoBuffs()
    {
        string selectedCharacter = PlayerPrefs.GetString("selectedCharacter");
        int evoLvl = PlayerPrefs.GetInt(selectedCharacter.ToLower() + "_Level", 0);

        // speedMultiplier only scales the per-tick translation in EntityUpdate; it does not change
        // the velocity used by Move or the collision sweep.
        speedMultiplier = evoLvl >= 3 ? SettingsContainer.Get.swimSpeedMultiplier : 1f;
        hungerMultiplier = evoLvl >= 6 ? SettingsContainer.Get.hungerDepletionMultiplier : 1f;
        Debug.Log("Evo buff applying to " + selectedCharacter + ": Current level is: " + evoLvl);
    }

    public int GetEvoLevel()
    {
        string selectedCharacter = PlayerPrefs.GetString("selectedCharacter");
        return PlayerPrefs.GetInt(selectedCharacter.ToLower() + "_Level", 0);
    }

    /// <summary>
    /// Replaces the art container with a fresh instance parented under the player, keeping its
    /// local transform, then rebuilds level 0 art through Init.
    /// </summary>
    public void SetNewArt(CharacterArt newArtObj)
    {
        if (artContainer != null)
            Destroy(artContainer.gameObject);

        GameObject artContainerGO = Instantiate(newArtObj.gameObject);
        artContainer = artContainerGO.GetComponent<CharacterArt>();
        artContainer.transform.SetParent(m_transform, false);

        Init();
    }

    /// <summary>
    /// Debug-build shortcuts. G or a fourth touch toggles godMode. Holding F gives five times speed
    /// and turns godMode on, and it stays on after F is released. D kills the player, E refills
    /// health, number keys add currencies, and S or multi-touch completes the tutorial.
    /// moveSpeedMod only reaches wantedVelocity when the joystick axis next changes.
    /// </summary>
    private void CheatKeys()
    {
        if (Input.GetKeyDown(KeyCode.G) || Input.touchCount == 4 && Input.GetTouch(3).phase == TouchPhase.Began)
            godMode = !godMode;

        if (Input.GetKey(KeyCode.F))
        {
            moveSpeedMod = 5f;
            godMode = true;
        }
        else
            moveSpeedMod = 1f;

        if (Input.GetKeyDown(KeyCode.D))
            Die();

        // Refills at two and a half times the current drain rate.
        if (Input.GetKey(KeyCode.E))
            Health += healthDepletionRate.Evaluate(level) * 2.5f * Time.deltaTime;

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, 100);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Inventory.Currencies.Add(Inventory.CurrencyTypes.FishFood, 100);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Inventory.Currencies.Add(Inventory.CurrencyTypes.EggEXP, 100000);
        }


        if (Input.touchCount > 1 || Input.GetKeyDown(KeyCode.S))    //FTUE cheat
        {
            PanelManager.Instance.DisableScreen(PanelID.FTUE);
            FTUEManager.instance.SetAllComplete();
            FTUEManager.instance.CompleteAllChapters();
            FTUEManager.instance.CompleteFTUEScreenIfNecessary();
        }
    }
    private bool godMode;
    /// <summary>
    /// Cheat input is only read in debug builds.
    /// </summary>
    private void Update() {
        if (Debug.isDebugBuild)
            CheatKeys();
    }

    ArtObject artObj, previousArtObj;
    private float defaultCamOrtho;

    /// <summary>
    /// Compared with Random.value in HandleCollision to choose the flag passed to OnKilled.
    /// </summary>
    private float doublePointsChance;

    private float speedMultiplier = 1f;
    private float hungerMultiplier = 1f;

    /// <summary>
    /// Per-tick order: the state step sets velocity, the collider is swept along that velocity
    /// before moving so contacts are handled first, then the transform moves, then scale, trail and
    /// rotation are updated, and health drains last. While dead, only a click is handled: during
    /// the Game state and after 0.1 seconds of game time it cancels any pending ResetGame and
    /// resets at once.
    /// </summary>
    public override void EntityUpdate(float dt) {
        if (currentState == PlayerStates.Dead)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (GameController.currentGameTime > 0.1f && GameController.currentState == GameStates.Game)
                {
                    CancelInvoke("ResetGame");
                    ResetGame();
                }
            }

            return;
        }

        Move(dt);
        UpdateAnimation();

        // Volume rises linearly from 0 to 0.15 with the speed ratio, so half speed gives 0.075.
        // Lerp clamps ratios above 1.
        movementLoop.volume = Mathf.Lerp(0f, 0.15f, velocity.magnitude / currentMoveSpeed);

        // The sweep length is the distance the velocity covers in this tick.
        int count = GetComponent<Collider2D>().Cast(velocity.normalized, hits, velocity.magnitude * dt);     //Voodoo magic raycast wizardry
        
        for (int i = 0; i < count; i++)
        {
            if (hits[i] != null)
                HandleCollision(hits[i]);
        }
        m_transform.Translate(velocity * dt * speedMultiplier, Space.World);    //Move player on trajectory

        Vector3 velViewportSpace = velocity;
        velViewportSpace.Normalize();

        // Easing waits while an art swap is pending so that scale and trail width grow only on the
        // art that matches the level.
        if (currentState != PlayerStates.Dead && currentTrailLevel == level)
        {
            scale = Vector3.MoveTowards(scale, targetScale, scaleSpeed * dt);
            trailRend.widthMultiplier = Mathf.MoveTowards(trailRend.widthMultiplier, targetTrailRendScale, scaleSpeed * dt);
        }

        if (velViewportSpace.sqrMagnitude != 0)
        {
            float radToDegree = Mathf.Atan2(velViewportSpace.y, velViewportSpace.x) * 57.29578f; //I don't know how or why this works. Just convert from radians to degrees and then duct-tape it while crying
            // Wraps the angle into [0, 360). For example, -90 becomes -90 - floor(-0.25) * 360 =
            // 270.
            radToDegree = radToDegree - (Mathf.Floor(radToDegree / 360f) * 360f);
            Vector3 eulerAngles;
            eulerAngles.x = 0;
            eulerAngles.y = 0;
            eulerAngles.z = radToDegree;

            // Headings between 90 and 270 degrees point left. Negating scale.y mirrors the rotated
            // sprite so it is not drawn upside down.
            if ((radToDegree > 90f) && (radToDegree < 270))
                scale.y = -Mathf.Abs(scale.y);
            else
                scale.y = Mathf.Abs(scale.y);

            rotator.localRotation = Quaternion.Euler(eulerAngles);
        }


        currentInvincibilityTimer -= dt;
        // No drain while invincible or within healthDepletionLevelUpDelay seconds of the last
        // level-up, and none in godMode.
        if (currentInvincibilityTimer <= 0 && GameController.GetGameTime() > lastLevelUpTime + healthDepletionLevelUpDelay) //Allows player to leave initial upgrade state and then starts taking damage
            Health -= (godMode ? 0f : healthDepletionRate.Evaluate(Level) * dt * hungerMultiplier);


        // The signed scale is applied to the rotator, then scale.y is made positive again so
        // MoveTowards works on positive values next tick.
        rotator.localScale = scale;
        scale.y = Mathf.Abs(scale.y);


    }

    /// <summary>
    /// Forces add up until a Move step in InWater, Frenzy or Boosting uses and clears them. In
    /// InAir they keep adding up until the state changes.
    /// </summary>
    public void AddExternalForces(Vector2 force)
    {
        externalForces += force;
    }

    /// <summary>
    /// Recomputed only when the joystick axis changes. For example, axis (1, 0) with speed 4 and
    /// both modifiers at 1 gives (4, 0).
    /// </summary>
    private void ModifyWantedVelocity(Vector2 a_joyStickAxis) {
        joyStickAxis = a_joyStickAxis;
        wantedVelocity = joyStickAxis * currentMoveSpeed * moveSpeedMod * currentBoostSpeed;
    }



    private Vector2 externalForces = new Vector2();
    private float moveSpeedMod = 1f;
    private Collider2D[] circleCastBuffer = new Collider2D[16];
    private float cameraShakeMod = 1f;

    /// <summary>
    /// The checks run in order (Food tag, Water layer, Obstacle tag, Pickup layer) and only the
    /// first match is handled.
    /// </summary>
    private void HandleCollision(RaycastHit2D hit) 
    {
        if (hit.collider.CompareTag("Food"))
        {
            Entity hitEntity = hit.collider.attachedRigidbody.GetComponent<Entity>();
            if (hitEntity != null)
            {
                Enemy hitFish = hitEntity as Enemy;
                if (hitFish != null)
                {


                    // The player eats fish whose level requirement is at or below its own level,
                    // or any fish in godMode.
                    if (level >= hitFish.LevelRequirement || godMode)
                    {
                        hitFish.OnKilled(Random.value <= doublePointsChance);
                        AddXP(hitFish.ExperienceForEating);
                        // For example, fishValue 10 at player level 2 and a fish requirement of 1
                        // gives 10 * 2 / 3, about 6.7 health.
                        Health += fishValue.Evaluate(level) * ((hitFish.LevelRequirement + 1f) / (Level+1f));   //Restores health relative to fish size
                        fishEaten += 1;
                    }
                    else
                    {
                        // A larger fish that does not kill returns early, so the bite animation
                        // and shake are skipped.
                        if (!hitFish.killsPlayer)
                            return;
                   
                        // Setting health to zero reaches Die through the HealthChanged subscriber.
                        Health = 0f;
                        hitFish.OnKillPlayer();
                    }
                }
                else
                {
                    // Food-tagged entities that are not Enemy are simply deactivated.
                    hitEntity.gameObject.SetActive(false);
                }
            }

            m_anim.Play("Bite", 0, 0);

            CameraController.instance.StartScreenShake(0.1f, 0.3f * cameraShakeMod);
        }
        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            // Surface crossings change state only from InWater or InAir. Moving up or level leaves
            // the water, and moving down or level re-enters it. Other states pass through the
            // surface unchanged.
            switch (currentState)
            {
                case PlayerStates.InWater:
                    if (velocity.y >= 0)
                    {
                        currentState = PlayerStates.InAir;
                        PFXPool.instance.PlayPFX(aboveWaterSplashPFX, hit.point, null);
                    }
                    break;

                case PlayerStates.InAir:
                    if (velocity.y <= 0)
                    {
                        currentState = PlayerStates.InWater;
                        PFXPool.instance.PlayPFX(aboveWaterSplashPFX, hit.point, null);
                    }
                    break;
            }
        }
        else if (hit.collider.CompareTag("Obstacle"))
        {
            Health = 0f;
        }
        else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Pickup")) {
            hit.collider.GetComponent<Pickup>().Collect();
        }
    }

    /// <summary>
    /// Per-state velocity step. InWater and Frenzy steer toward wantedVelocity plus external
    /// forces, InAir only applies gravity, and Boosting pushes along the current heading.
    /// </summary>
    private void Move(float dt)
    {
        switch (currentState)
        {
            case PlayerStates.InWater:
                UpdatePlayerMat();
                currentBoostSpeed = 1f;
                // Speed eases toward the curve value for the current level at
                // MoveSpeedTransitionRate per second, so a level-up raises speed gradually.
                currentMoveSpeed = Mathf.MoveTowards(currentMoveSpeed, (moveSpeed.Evaluate(level) * currentBoostSpeed), MoveSpeedTransitionRate * dt * currentBoostSpeed);
                if (wantedVelocity.sqrMagnitude != 0)
                {
                    // From rest, the normalized velocity is zero and the dot product is 0, so any
                    // threshold under 90 snaps straight to the wanted velocity.
                    if (Vector2.Dot(velocity.normalized, wantedVelocity.normalized) < (1f - (snapRotationThreshold / 90f)))   //If velocity greater than snap rotate threshold, snap rotate!
                        velocity = wantedVelocity + externalForces; //Snap rotation
                    else
                    {
                        // Slowing down uses stoppingSpeed and speeding up uses acceleration, and
                        // both step sizes scale with currentMoveSpeed.
                        if (velocity.sqrMagnitude > wantedVelocity.sqrMagnitude)  //If wanted velocity is slower than current velocity and we are going into the same direction, slow down. Player is not holding
                            velocity = Vector2.MoveTowards(velocity, wantedVelocity + externalForces, stoppingSpeed * currentMoveSpeed * dt);
                        else //If wanted velocity is faster than current velocity and we are going into the same direction, increase speed
                            velocity = Vector2.MoveTowards(velocity, wantedVelocity + externalForces, acceleration * currentMoveSpeed * dt);
                    }
                }
                else
                {
                    // With no input the target is just the external forces, so the fish glides to
                    // a stop or drifts with them.
                    if (velocity.sqrMagnitude > wantedVelocity.sqrMagnitude)
                        velocity = Vector2.MoveTowards(velocity, wantedVelocity + externalForces, stoppingSpeed * currentMoveSpeed * dt);
                    else
                        velocity = Vector2.MoveTowards(velocity, wantedVelocity + externalForces, acceleration * currentMoveSpeed * dt);
                }

                externalForces.x = 0f;
                externalForces.y = 0f;

                break;

            case PlayerStates.Frenzy:
                UpdatePlayerMat();
                currentBoostSpeed = 1f;
                currentMoveSpeed = Mathf.MoveTowards(currentMoveSpeed, (moveSpeed.Evaluate(level) * currentBoostSpeed), MoveSpeedTransitionRate * dt * currentBoostSpeed);
                if (wantedVelocity.sqrMagnitude != 0)
                {
                    if (Vector2.Dot(velocity.normalized, wantedVelocity.normalized) < (1f - (snapRotationThreshold / 90f)))   //If velocity greater than snap rotate threshold, snap rotate!
                        velocity = (wantedVelocity * frenzyMoveSpeedPercentage) + externalForces;
                    else
                    {
                        if (velocity.sqrMagnitude > wantedVelocity.sqrMagnitude)  //If wanted velocity is slower than current velocity and we are going into the same direction, slow down. Player is not holding
                            velocity = Vector2.MoveTowards(velocity, (wantedVelocity * frenzyMoveSpeedPercentage) + externalForces, stoppingSpeed * currentMoveSpeed * dt);
                        else //If wanted velocity is faster than current velocity and we are going into the same direction, increase speed
                            velocity = Vector2.MoveTowards(velocity, (wantedVelocity * frenzyMoveSpeedPercentage) + externalForces, acceleration * currentMoveSpeed * dt);
                    }
                }
                else
                {
                    if (velocity.sqrMagnitude > wantedVelocity.sqrMagnitude)
                        velocity = Vector2.MoveTowards(velocity, (wantedVelocity * frenzyMoveSpeedPercentage) + externalForces, stoppingSpeed * currentMoveSpeed * dt);
                    else
                        velocity = Vector2.MoveTowards(velocity, (wantedVelocity * frenzyMoveSpeedPercentage) + externalForces, acceleration * currentMoveSpeed * dt);
                }

                externalForces.x = 0f;
                externalForces.y = 0f;

                // Frenzy ends once the timer reaches zero. The timer is not counted down here.
                if (currentFrenzyTimer <= 0)
                    currentState = PlayerStates.InWater;

                break;

            case PlayerStates.InAir:
                // No steering in air; velocity.y keeps falling until the water surface is hit.
                velocity.y -= gravity * dt;
                break;

            case PlayerStates.Boosting:
                UpdatePlayerMat();
                // The state is switched once the charge falls below zero, but the rest of this
                // branch still runs this tick.
                if (currentBoostTime < 0)
                    currentState = PlayerStates.InWater;

                // The curve is sampled by elapsed boost time. With a total of 0.5 and 0.3 left, it
                // is sampled at 0.2.
                currentBoostSpeed = boost.Evaluate((totalBoostTime - currentBoostTime));
                currentBoostTime -= Time.deltaTime;
                currentBoostSpeed = currentBoostSpeed * currentMoveSpeed;

                // The target speed is also the step size, so velocity reaches the boosted heading
                // within a single step.
                velocity = Vector2.MoveTowards(velocity, (externalForces + (velocity.normalized * (currentBoostSpeed))), currentBoostSpeed);
                externalForces.x = 0f;
                externalForces.y = 0f;
                break;

        }
    }





    /// <summary>
    /// In water, MouthOpen follows the nearby edible fish processed last in overlap order, not the
    /// nearest one. In Frenzy the mouth is fully open, and other states leave it unchanged.
    /// </summary>
    private void UpdateAnimation()
    {
        switch (currentState)
        {
            case PlayerStates.InWater:
                // Searches a radius of five times the target scale on the Food layer, keeping at
                // most 16 colliders.
                int bufferSize = Physics2D.OverlapCircleNonAlloc(transform.position, 5f * targetScale.x, circleCastBuffer, 1 << LayerMask.NameToLayer("Food"));
                bool edibleFishNear = false;
                for(int i = 0; i < bufferSize; i++)
                {
                    if (level >= circleCastBuffer[i].attachedRigidbody.GetComponent<Enemy>().LevelRequirement)
                    {
                        // Opening falls off with squared distance: 5 units gives 1 - 25 / 100 =
                        // 0.75, and 10 units or more gives 0.
                        m_anim.SetFloat("MouthOpen", 1f - Mathf.Clamp01((transform.position - circleCastBuffer[i].transform.position).sqrMagnitude / 100f));
                        edibleFishNear = true;
                    }
                }

                if(!edibleFishNear)
                    m_anim.SetFloat("MouthOpen", 0);
                break;

            case PlayerStates.Frenzy:
                m_anim.SetFloat("MouthOpen", 1);
                break;
        }
    }

    /// <summary>
    /// Undoes what SetStateSpecificAttributes did for the same state; the currentState setter
    /// always calls the two as a pair.
    /// </summary>
    private void RemoveStateSpecificAttribes(PlayerStates oldState)
    {
        switch (oldState)
        {
            case PlayerStates.InAir:
                if (bubbleTrail.isStopped)
                    bubbleTrail.Play();
                break;

            case PlayerStates.Frenzy:
                if (frenzyPFX.isPlaying)
                    frenzyPFX.Stop();
                HUD.instance.ToggleFrenzy(false);
                break;
        }
    }

    private void SetStateSpecificAttributes(PlayerStates newState)
    {
        switch (newState)
        {
            case PlayerStates.InAir:
                if (bubbleTrail.isPlaying)
                    bubbleTrail.Stop();
                break;

            case PlayerStates.Frenzy:
                if (!frenzyPFX.isPlaying)
                    frenzyPFX.Play();
                HUD.instance.ToggleFrenzy(true);
                break;
        }
    }



    private int currentTrailLevel = 0;

    /// <summary>
    /// Returns to a fresh run. UpgradeArt runs once for the current art and again after artObj is
    /// reset to level 0. level is set directly, so the Level setter's effects do not run. AddXP(0)
    /// notifies listeners after experience is cleared.
    /// </summary>
    public override void Restart() {
        UpgradeArt();
        m_transform.position = startPos;
        Health = maxHealth * 0.5f;
        currentState = PlayerStates.InWater;
        velocity.x = 0;
        velocity.y = 0;
        scale.x = 1f;
        scale.y = 1f;
        scale.z = 1f;
        lastLevelUpTime = 0;
        experience = 0;
        AddXP(0);

        previousArtObj = artObj;
        HUD.instance.UpdateFishIcon(level + 1, 1);
        artObj = artContainer.GetLevel(0);

       
        level = 0;
        playerMat.color = Color.white;
        UpgradeArt();
        CameraController.instance.SetCurrentOrtho(SettingsContainer.Get.progressionSettings[level].cameraOrthoSize);
        rotator.gameObject.SetActive(true);
        rotator.transform.rotation = Quaternion.identity;

        if (SettingsContainer.Get.progressionSettings[level].skyboxOverride != null)
            GameController.instance.ForceUpdateSkybox(SettingsContainer.Get.progressionSettings[level].skyboxOverride);


        currentMoveSpeed = moveSpeed.Evaluate(0f);

        StopBoost();

        frenzyEaten = 0;
        currentFrenzyTimer = 0;
        base.Restart();
        AudioController.UnpauseCategory("Move", 0f);

    }

    /// <summary>
    /// Runs once per death, since it is guarded against godMode and an existing Dead state. It
    /// picks the level's death effect or the default and ends the round state. Before handing off
    /// to EndOfGame, it records the fish total, achievements, high score and leaderboard score.
    /// </summary>
    public void Die() {
        if (!godMode && currentState != PlayerStates.Dead) {
            currentState = PlayerStates.Dead;
            GameObject PFXToPlay = SettingsContainer.Get.progressionSettings[level].deathPFX != null ? SettingsContainer.Get.progressionSettings[level].deathPFX : deathPFX;
            // Without death colours the plain effect plays; otherwise the coloured variant uses
            // the art container's colours.
            if(artContainer.deathCols == null || artContainer.deathCols.Length == 0)
                PFXPool.instance.PlayPFX(PFXToPlay, transform.position, null);
            else
                PFXPool.instance.PlayColouredPFX(PFXToPlay, transform.position, artContainer.deathCols);

            rotator.gameObject.SetActive(false);

            // Prevents a pending art swap from reactivating art after the rotator has been hidden.
            CancelInvoke("UpgradeArt");
            AudioController.Play("Death_Impact");
            AudioController.Play("Death_Generic");
            AudioController.PauseCategory("Move");
            GameController.currentState = GameStates.EOR;
            int score = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore);

            if(score >= 100)
            {
                Leaderboards.instance.PostAchievement(Achievement.Score100, 100);
            }

            PlayerPrefs.SetInt("TotalFishEaten", fishEaten);
            if(fishEaten >= 45)
            {
                Leaderboards.instance.PostAchievement(Achievement.EatingFish, 100);
            }

            if (score > Inventory.Currencies.Get(Inventory.CurrencyTypes.HiScore))
                Inventory.Currencies.Set(Inventory.CurrencyTypes.HiScore, score);

            Leaderboards.instance.PostScore(score);
            playerMat.color = Color.white;

            string charDeathVO = CharacterArtLoader.GetSelectedCharacter().VODeath;
            if(!string.IsNullOrEmpty(charDeathVO))
                AudioController.Play(charDeathVO);

            
            // Resets the trails of levels 0 through 8 to the default width.
            for (int i = 0; i < 9; i++)
                artContainer.GetLevel(i).characterTrail.widthMultiplier = defaultTrailRendererWidth;
           artObj.characterTrail.widthMultiplier = defaultTrailRendererWidth;
            // Deferred through Invoke rather than called directly.
            Invoke("EndOfGame", 0);
        }
    }

    private void EndOfGame()
    {
        // If the tutorial screen is shown, switching to the end-of-round screen waits for its
        // confirm callback, which first sets the current score to 500.
        if (!FTUEManager.instance.ShowScreenIfNecessary("FTUE_Eggs_Eggsperience"))
        {
            PanelManager.Instance.SwitchToScreen(PanelID.Game, PanelID.EOR);
            EOR_UI.instance.Init();
        }
        else
            PopupWindowUI.instance.SetConfirmCallback(delegate { Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, 500); PanelManager.Instance.SwitchToScreen(PanelID.Game, PanelID.EOR); EOR_UI.instance.Init(true); });
    }
    private void ResetGame()
    {
        GameController.ResetGame();
    }

    /// <summary>
    /// Only accumulates and notifies; level changes come from the Health setter, not from
    /// experience.
    /// </summary>
    private void AddXP(int xpAmount)
    {
        experience += xpAmount;
        if (onEXPAdded != null)
            onEXPAdded(xpAmount);
    }

    private void OnApplicationQuit()
    {
        // Resets the tint so the red low-health colour is not left on playerMat.
        playerMat.color = Color.white;
    }

    private void HealthChanged(float oldHealth, float newHealth)
    {
        if (newHealth <= 0)
        {
            Die();
            AudioController.Stop("UI_TimeWarning");
            AudioController.Stop("UI_TimeWarning_Bell");
        }
    }

    

    /// <summary>
    /// Called only from the InWater, Frenzy and Boosting steps, so the flash and warning sounds do
    /// not update in air. The flash timer keeps growing, and the colour follows lowHealthFlash at
    /// that time.
    /// </summary>
    private void UpdatePlayerMat()
    {
        if (Health / maxHealth < flashThreshold)
        {
            lowHealthFlashTimer += Time.deltaTime;
            playerMat.color = Color.Lerp(Color.white, Color.red, lowHealthFlash.Evaluate(lowHealthFlashTimer));

            if (!AudioController.IsPlaying("UI_TimeWarning"))
            {
                AudioController.Play("UI_TimeWarning");
                AudioController.Play("UI_TimeWarning_Bell");
            } 
            
        }
        else
        {
            playerMat.color = Color.white;
        }

        // Stops the warning sounds once health is back at or above the threshold.
        if((Health / maxHealth) >= flashThreshold && AudioController.IsPlaying("UI_TimeWarning"))
        {
            AudioController.Stop("UI_TimeWarning");
            AudioController.Stop("UI_TimeWarning_Bell");
        }
    }



    /// <summary>
    /// The curve gives cumulative experience per level. For example, 100 at level 2 and 250 at
    /// level 3 gives 150, rounded up to a whole number.
    /// </summary>
    public int GetTotalExpRequiredForNext()
    {
        float level = experienceCurve.Evaluate(this.level);
        float nextLevel = experienceCurve.Evaluate(this.level + 1);

        return Mathf.CeilToInt(nextLevel - level);
    }

    /// <summary>
    /// GameStart has no movement branch, and a zero rotator scale hides the art until the next
    /// EntityUpdate applies scale again.
    /// </summary>
    public void OnEnableMenu() {
        currentState = PlayerStates.GameStart;
        rotator.localScale = Vector3.zero;
    }

    public void ResetPlayerMat()
    {
        playerMat.color = Color.white;
    }

    /// <summary>
    /// Writes PlayerPrefs to disk whenever the app loses focus.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            PlayerPrefs.Save();
        }
    }
}
