/*
 * Represents one fish in the tank. It loads its level, fish food used and last coin collection
 * time from PlayerPrefs, shows the art for its level at a size scaled between the tank's min and
 * max, and adds a kinematic body and a box collider sized to match. While in the Swimming state,
 * Update moves it and bounces it off the edges of the tank's swim rect. Coins accrue for each
 * whole minute since the last collection, at a rate chosen by level band. A tap collects them, and
 * a double tap locks the camera and opens the upgrade screen. LevelUp and Evolve replace the art
 * child and save; Init must run before any touch or Update uses the tank, rect or art.
 */
using System;
using UnityEngine;

public class FishTankSwimmingFish : MonoBehaviour {
    private FishTank tank;
    /// <summary>
    /// Bounce bounds in world space, copied from the tank.
    /// </summary>
    private Rect swimRect;
    /// <summary>
    /// dir is the heading actually moved along. targetDir is randomly rotated when dir nearly
    /// matches it, and is reset to dir on each bounce.
    /// </summary>
    private Vector3 dir = Vector3.zero;
    private Vector3 targetDir;
    private float swimSpeed = 2f;
    /// <summary>
    /// The y component's sign is flipped to mirror the art when the fish faces left.
    /// </summary>
    private Vector3 scale = Vector3.one;
    /// <summary>
    /// Largest random turn, in degrees either way, applied to targetDir.
    /// </summary>
    private float rotationSpeed = 45;
    private CharacterLoaderScriptable charArt;
    public CharacterLoaderScriptable CharArt { get { return charArt; } }
    private float minScale;
    private float maxScale;
    public tankFishStates currentState;

    /// <summary>
    /// One-based, so the art used is characterArtLevels[level - 1].
    /// </summary>
    public int level;
    public int fishFoodUsed;

    /// <summary>
    /// Integer division groups levels by three. Example: 1–2 give 0, 3–5 give 1, and 9 gives 3.
    /// </summary>
    public int TankLevel { get { return level / 3; } }

    private bool touchDown = false;
    private BoxCollider2D m_col;

    private float lastTapTime = 0;
    /// <summary>
    /// Coins accrue from this moment.
    /// </summary>
    private System.DateTime lastCollectionTime;

    public void Init(FishTank _tank, Rect _rect, CharacterLoaderScriptable _charArt, float _minScale, float _maxScale)
    {
        charArt = _charArt;
        // Must run first because the loaded level picks the art below.
        LoadFishState();
        GameObject initArtGO = Instantiate(_charArt.artObj.characterArtLevels[level - 1].artGO, transform, false);
        initArtGO.SetActive(true);

        tank = _tank;
        swimRect = _rect;
        minScale = _minScale;
        maxScale = _maxScale;
        // Example: min 1, max 10, four art levels and level 2 give t = 1/3 and a scale of 4. The
        // collider is then 8 by 8.
        float startScale = Mathf.Lerp(minScale, maxScale, (float)(level - 1) / (charArt.artObj.characterArtLevels.Length - 1));
        scale = Vector3.one * startScale;
        initArtGO.GetComponent<TrailRenderer>().widthMultiplier = startScale;
        dir = Vector3.right;
        targetDir = Vector3.right;
        Rigidbody2D rig = gameObject.AddComponent<Rigidbody2D>();
        rig.bodyType = RigidbodyType2D.Kinematic;
        // Full kinematic contacts let this kinematic body register contacts with other kinematic
        // and static bodies.
        rig.useFullKinematicContacts = true;
        m_col = gameObject.AddComponent<BoxCollider2D>();
        m_col.offset = Vector2.zero;
        m_col.size = Vector2.one * 2 * startScale;

        charArt = _charArt;
        // Replaces the rightward default with a random unit heading.
        dir = UnityEngine.Random.insideUnitCircle;
        dir.Normalize();

        // Make sure we aren't swimming directly up or directly down, which looks weird
        float upDotLimit = 0.75f;
        // A dot above 0.75 in size means within about 41 degrees of vertical. Example: (0.3, 0.95)
        // lies in the first quadrant and turns by -45 degrees to about (0.88, 0.46).
        float dot = Vector2.Dot(dir, Vector2.up);
        if (dot > upDotLimit || dot < -upDotLimit)
        {
            float angle = 45;
            if ((dir.x > 0 && dir.y > 0) || (dir.x < 0 && dir.y < 0))
            {
                angle *= -1;
            }
            dir = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * dir;
        }
        
        // advance a bunch of frames so that the stops go where they're supposed to
        for (int i = 0; i < 1000; i++)
        {
            // Movement happens only if currentState is Swimming, and each step uses the current
            // Time.deltaTime.
            Update();
        }

        // turn off the trails after we move all the way around
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; i++)
        {
            if (particleSystems[i].isPlaying)
            {
                particleSystems[i].Stop(true);
            }

            var main = particleSystems[i].main;
            // Clearing playOnAwake keeps the systems from starting again when the object is
            // re-enabled.
            main.playOnAwake = false;
        }
    }

    private void OnEnable()
    {
        // Touch handlers stay subscribed only while the fish object is enabled.
        InputHandler.onTouchDown += OnTouchDown;
        InputHandler.onTouchUp += OnTouchRelease;
    }

    private void OnDisable()
    {
        InputHandler.onTouchDown -= OnTouchDown;
        InputHandler.onTouchUp -= OnTouchRelease;
    }

    private void OnTouchDown()
    {
        // The touch is mapped to world space through the tank camera and counts only if it lands
        // inside this fish's collider.
        if (m_col.OverlapPoint(tank.cam.ScreenToWorldPoint(InputHandler.GetTouchPos())))
        {
            Debug.Log("Touched " + charArt.name);
            touchDown = true;
        }
    }

    private void OnTouchRelease()
    {
        // A release counts only if the press also started on this fish.
        if (touchDown)
        {
            if (m_col.OverlapPoint(tank.cam.ScreenToWorldPoint(InputHandler.GetTouchPos())))
            {
                Debug.Log("Released on " + charArt.name);
                // RetrieveCoins does not reset the timer, so the reset and save happen here once
                // coins are paid.
                int coins = RetrieveCoins();
                if (coins > 0)
                {
                    Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, coins, false);

                    PFXPool.instance.PlayPFX(tank.coinPFX, transform.position, gameObject.layer, null);
                    
                    lastCollectionTime = TimeValidator.Instance.GetRealTime();
                    if (lastCollectionTime == System.DateTime.MinValue)
                    {
                        Debug.LogError("Invalid collection time in FishTankSwimmingFish.OnTouchRelease");
                    }
                    SaveFishState();
                }
                // A second qualifying release within doubleTapTime of the last recorded tap counts
                // as a double tap. Only single taps update lastTapTime.
                if (Time.time - lastTapTime < InputHandler.instance.doubleTapTime)
                {
                    Debug.Log("Double Tap on " + charArt.name);
                    tank.LockCamera(transform.position);
                    PanelManager.Instance.SwitchToScreen(PanelID.FishTank, PanelID.Shop);
                    UpgradeUI.instance.Init(this);
                }
                else
                {
                    lastTapTime = Time.time;
                }
            }
        }
        // Cleared on every release, whether or not it landed on the fish.
        touchDown = false;
    }
    // Update is called once per frame
    void Update () {
        // Resting and any other state leave the fish still.
        switch (currentState)
        {
            case tankFishStates.Resting:
            default:
                break;
            case tankFishStates.Swimming:
                // turn randomly if we're facing the same way a lot
                if (Vector2.Dot(dir, targetDir) > 0.99f)
                {
                    targetDir = Quaternion.AngleAxis(UnityEngine.Random.Range(-rotationSpeed, rotationSpeed), Vector3.forward) * targetDir;
                }


                transform.position += dir * swimSpeed * Time.deltaTime;

                // Reverse our direction if we go out of bounds
                if (transform.position.x < swimRect.xMin || transform.position.x > swimRect.xMax)
                {
                    // Steps back by dir * deltaTime, without swimSpeed, then flips that axis of
                    // dir.
                    transform.position -= dir * Time.deltaTime;
                    dir.x *= -1;
                    targetDir = dir;
                }
                if (transform.position.y < swimRect.yMin || transform.position.y > swimRect.yMax)
                {
                    transform.position -= dir * Time.deltaTime;
                    dir.y *= -1;
                    targetDir = dir;
                }

                if (dir.sqrMagnitude != 0)
                {
                    float angleUp = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
                    // Wraps the angle into 0–360. Example: -90 becomes 270.
                    angleUp = angleUp - Mathf.Floor(angleUp / 360) * 360;
                    Vector3 euler = new Vector3();
                    euler.z = angleUp;

                    // A leftward heading would show the art upside down after rotation, so y is
                    // mirrored.
                    if (angleUp > 90 && angleUp < 270)
                    {
                        scale.y = -Mathf.Abs(scale.y);
                    }
                    else
                    {
                        scale.y = Mathf.Abs(scale.y);
                    }

                    transform.localRotation = Quaternion.Euler(euler);
                    transform.localScale = scale;
                }
                break;
        }
    }

    public void LevelUp()
    {
        // Caps the level at the number of art levels. The current art is expected to be child 0.
        if (level < charArt.artObj.characterArtLevels.Length)
        {
            Destroy(transform.GetChild(0).gameObject);

            PFXPool.instance.PlayPFX(Player.instance.evolvePFX.gameObject, transform.position, gameObject.layer, null);

            level++;
            GameObject artGO = Instantiate(charArt.artObj.characterArtLevels[level - 1].artGO, transform, false);
            artGO.SetActive(true);
            IcyUtils.ChangeLayersRecursively(artGO, this.gameObject.layer);
            // At the last level t is 1, so the scale equals maxScale.
            float startScale = Mathf.Lerp(minScale, maxScale, (float)(level - 1) / (charArt.artObj.characterArtLevels.Length - 1));
            scale = Vector3.one * startScale;
            artGO.GetComponent<TrailRenderer>().widthMultiplier = startScale;
            transform.localScale = scale;
            SaveFishState();
        }
    }

    public void Evolve()
    {
        if (level < charArt.artObj.characterArtLevels.Length)
        {
            Destroy(transform.GetChild(0).gameObject);

            PFXPool.instance.PlayPFX(Player.instance.evolvePFX.gameObject, transform.position, gameObject.layer, null);

            level++;
            // Jumps to the next multiple of 3. Example: 4 becomes 6, and 3 also becomes 6.
            while (level % 3 > 0)
            {
                level++;
            }
            // Fish food used starts over after an evolution.
            fishFoodUsed = 0;
            GameObject artGO = Instantiate(charArt.artObj.characterArtLevels[level - 1].artGO, transform, false);
            artGO.SetActive(true);
            IcyUtils.ChangeLayersRecursively(artGO, this.gameObject.layer);
            float startScale = Mathf.Lerp(minScale, maxScale, (float)(level - 1) / (charArt.artObj.characterArtLevels.Length - 1));
            scale = Vector3.one * startScale;
            artGO.GetComponent<TrailRenderer>().widthMultiplier = startScale;
            transform.localScale = scale;
            SaveFishState();

            Player.instance.ApplyEvoBuffs();

            // turn off the trails after we move all the way around
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].isPlaying)
                {
                    particleSystems[i].Stop(true);
                }

                var main = particleSystems[i].main;
                main.playOnAwake = false;
            }
        }
    }

    public void SaveFishState()
    {
        SaveData saveData = new SaveData();
        saveData.level = level;
        saveData.fishFoodUsed = fishFoodUsed;
        // Invariant culture lets LoadFishState parse the time back on any device locale.
        saveData.lastCollectTime = lastCollectionTime.ToString(System.Globalization.CultureInfo.InvariantCulture);

        PlayerPrefs.SetString(charArt.name + "_ZenStats", JsonUtility.ToJson(saveData));
        // The level is also stored under the lowercased name with "_Level".
        PlayerPrefs.SetInt(charArt.name.ToLower() + "_Level", level);
        PlayerPrefs.Save();
    }

    private void LoadFishState()
    {
        string loadString = PlayerPrefs.GetString(charArt.name + "_ZenStats");
        if (!string.IsNullOrEmpty(loadString))
        {
            SaveData loadData = (SaveData)JsonUtility.FromJson(loadString, typeof(SaveData));
            
            level = loadData.level;
            fishFoodUsed = loadData.fishFoodUsed;
            lastCollectionTime = System.DateTime.Parse(loadData.lastCollectTime, System.Globalization.CultureInfo.InvariantCulture);
            if (lastCollectionTime == System.DateTime.MinValue)
            {
                Debug.LogError("Invalid collection time in FishTankSwimmingFish.LoadFishState");
            }
        }
        else
        {
            // A fish with no save starts at level 1 and begins accruing coins now.
            lastCollectionTime = TimeValidator.Instance.GetRealTime();
            if (lastCollectionTime == System.DateTime.MinValue)
            {
                Debug.LogError("Invalid collection time in FishTankSwimmingFish.LoadFishState else statement");
            }
            level = 1;
            fishFoodUsed = 0;
        }
    }

    /// <summary>
    /// Retrieves the amount of coins without collecting them
    /// </summary>
    /// <returns></returns>
    public int RetrieveCoins()
    {
        // Truncates to whole minutes and multiplies by the band rate. Example: 7 minutes at level
        // 4 with a level-2 rate of 3 gives 21. Any level outside 0–9 returns the minute count
        // unchanged.
        int minutes = (int)(TimeValidator.Instance.GetRealTime() - lastCollectionTime).TotalMinutes;
        switch (level)
        {
            case 0:
            case 1:
            case 2:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel1;
                break;
            case 3:
            case 4:
            case 5:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel2;
                break;
            case 6:
            case 7:
            case 8:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel3;
                break;
            case 9:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel4;
                break;
        }
        return minutes;
    }

    /// <summary>
    /// Retrieves the amount of coins, and RESETS the timer back to 0
    /// </summary>
    /// <returns></returns>
    public int CollectCoins()
    {
        int minutes = (int)(TimeValidator.Instance.GetRealTime() - lastCollectionTime).TotalMinutes;
        switch (level)
        {
            case 0:
            case 1:
            case 2:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel1;
                break;
            case 3:
            case 4:
            case 5:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel2;
                break;
            case 6:
            case 7:
            case 8:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel3;
                break;
            case 9:
                minutes *= SettingsContainer.Get.fishCoinsPerMinuteLevel4;
                break;
        }
        // The timer resets only when something is paid, and the leftover part of a minute is
        // dropped. Example: 2.9 minutes pays for 2.
        if (minutes > 0)
        {
            lastCollectionTime = TimeValidator.Instance.GetRealTime();
            if (lastCollectionTime == System.DateTime.MinValue)
            {
                Debug.LogError("Invalid collection time in FishTankSwimmingFish.CollectCoins");
            }
            SaveFishState();
        }

        return minutes;
    }

    /// <summary>
    /// Checks if we have any coin data to retrieve
    /// </summary>
    /// <returns></returns>
    public bool HasCoinsAvailable()
    {
        int minutes = (int)(TimeValidator.Instance.GetRealTime() - lastCollectionTime).TotalMinutes;
        // True after one whole minute, whatever the rate.
        return (minutes > 0);
    }

    /// <summary>
    /// Sets the last collection time of the fish to a specific time
    /// Primarily used for presold accounts to let them see coins before FTUE finishes
    /// </summary>
    /// <param name="time"></param>
    public void ForceLastCollectionTime(System.DateTime time)
    {
        // Not persisted until the next SaveFishState.
        lastCollectionTime = time;

        if (lastCollectionTime == System.DateTime.MinValue)
        {
            Debug.LogError("Invalid collection time in FishTankSwimmingFish.ForceLastCollectionTime");
        }
    }
}
