/*
 * Runs the fish tank screen and keeps the tank level and the hatching eggs in PlayerPrefs as one
 * semicolon-separated string. Init loads that save once, spawns a swimming fish for each unlocked
 * character, and prepares the current tank stage. Toggle later shows or hides the stage, the fish
 * and the camera, and picks up newly unlocked fish. The current stage is chosen each time it is
 * needed: a previewed skin first, then the saved skin, then the level. The egg list is shared with
 * that stage, and each change to it is followed by SaveTank. Update eases the camera toward
 * locator positions, and the ad crab offers coins for watching a video ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Per-fish save record, written and read with JsonUtility by FishTankSwimmingFish. lastCollectTime
/// is a string because JsonUtility cannot serialize DateTime.
/// </summary>
[Serializable]
public class SaveData
{
	public int level;
	public int fishFoodUsed;
	public string lastCollectTime;
}


public class FishTank : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it holds whichever FishTank woke last.
    /// </summary>
    public static FishTank instance { get; private set; }

    /// <summary>
    /// tankLevels is indexed by tankLevel. tankSkins is indexed by the previewed skin id or by the
    /// "ActiveFishTankSkin" PlayerPrefs value.
    /// </summary>
    public TankStage[] tankLevels;
    public TankStage[] tankSkins;
    public GameObject[] eggPrefabs;

    [SerializeField]
    private Animator cameraAnimator;
    
    public Transform cameraTrans;
    public Camera cam;

    
    [SerializeField]
    private float movementSpeed;
    [SerializeField]
    private bool cameraUsesVelocity;

    private Vector2 camVelocity = new Vector2();

    [SerializeField]
    private Transform fishContainer;
    [SerializeField]
    private Transform cameraLocatorContainer;
    /// <summary>
    /// Slot i holds the locator whose positionID casts to i, as filled by InitCameraLocators.
    /// </summary>
    private CameraLocator[] cameraLocators;
    private Vector3 cameraPos;
    private int currentCameraPosID;
    /// <summary>
    /// Point that Update eases the camera toward each frame; SetFishtankCamera sets it.
    /// </summary>
    private Vector3 cameraTargetPos;
    /// <summary>
    /// Authored relative to the tank. Init moves its center to the tank position plus the rect's
    /// own position.
    /// </summary>
    [SerializeField]
    private Rect swimmingRect;
    public GameObject coinPFX;
    public GameObject coinPFXMega;

    private float xTargetPos;

    private float onSelectionLerpTime = 1.0f;

    private float selectedLerpTimer;
    
    /// <summary>
    /// Shared with the current tank stage through its Init. SaveTank writes the eggs in this order,
    /// and AddNewEgg keeps their IDs distinct.
    /// </summary>
    private List<Egg> activeHatchingEggs = new List<Egg>();

    /// <summary>
    /// Names of characters already spawned, so SpawnAllUnlockedFish creates each fish only once.
    /// </summary>
    private List<string> loadedFish = new List<string>();

    private List<FishTankSwimmingFish> tankFishList = new List<FishTankSwimmingFish>();
	/// <summary>
	/// Added to GetAvailableCoins only until the "FTUE_Tank_CollectCoins" screen has been shown.
	/// </summary>
	public int preFTUECoins;
    

    [SerializeField]
    private float minFishScale = 1;
    [SerializeField]
    private float maxFishScale = 10;

    private fishTankCamStates currentState;

    private int tankLevel = 0;

    public int GetTankLevel() { return tankLevel; }

    [SerializeField]
    private Collider2D tankChest;
    private bool hasTouchedChest = false;
    private Animator chestAnim;

    [Header("Ad Crab, baby!")]
    public GameObject adCrab;
    public BoxCollider2D adCrabCollider;
    public int coinsFromAdCrab;

    /// <summary>
    /// Set while the ad crab popup or ad is in progress and cleared on decline, on either ad
    /// callback that gives no reward, and after payout. It stops repeat popups and is reported by
    /// IsAdCrabBlockingInput.
    /// </summary>
    private bool adCrabUsed = false;
    
    private void OnTouchDown()
    {

    }

    private void OnTouchRelease()
    {

    }

    private bool initialized = false;

    /// <summary>
    /// If there's a skin being previewed, use that as a reference. Otherwise, use the level.
    /// </summary>
    /// <returns></returns>
    public TankStage GetCurrentTankStage()
    {
        // Example: a previewed skin 2 returns tankSkins[2]. With no preview and no saved skin
        // (-1), the result is tankLevels[tankLevel].
        int previewID = FishTankUI.skinBeingPreviewed;

        if (previewID >= 0)
        {
            return tankSkins[previewID];
        }

        int id = PlayerPrefs.GetInt("ActiveFishTankSkin", -1);
        if (id >= 0)
        {
            return tankSkins[id];
        }

        return tankLevels[tankLevel];
    }

    public void CollectCoins()
    {
        // The stage is resolved now, and its chest's BeginCollect is handed to TimeBasedAction.
        TimeValidator.Instance.TimeBasedAction(GetCurrentTankStage().treasureChest.BeginCollect);
    }

    /// <summary>
    /// With _collect true, each fish's timer is reset through CollectCoins; otherwise RetrieveCoins
    /// only reads. Example: fish holding 10 and 5 coins with 20 pre-FTUE coins gives 35.
    /// </summary>
    public int GetAvailableCoins(bool _collect = false)
    {
        int result = 0;
        if (!FTUEManager.instance.HasScreenAlreadyBeenShown("FTUE_Tank_CollectCoins"))
        {
            result += preFTUECoins;
        }

        for (int i = 0; i < tankFishList.Count; i++)
        {
            if (_collect)
            {
                result += tankFishList[i].CollectCoins();
            }
            else
            {
                result += tankFishList[i].RetrieveCoins();
            }
        }

        return result;
    }

    public int GetEggCount()
    {
        // Runs the one-time load, so the count includes saved eggs even if this is called before
        // Start.
        Init();
        return activeHatchingEggs.Count;
    }

    public Egg GetEgg(int eggID)
    {
        // Looks up by list position, not by Egg.ID, and returns null past the end.
        return activeHatchingEggs.Count > eggID ? activeHatchingEggs[eggID] : null;
    }

    public Egg GetEggByID(int eggID)
    {
        for (int i = 0; i < activeHatchingEggs.Count; i++)
        {
            if (activeHatchingEggs[i].ID == eggID)
            {
                return activeHatchingEggs[i];
            }
        }
        return null;
    }

    public void RemoveEgg(Egg eggToRemove)
    {
        // Saves right away so the removed egg does not come back on the next LoadTank.
        activeHatchingEggs.Remove(eggToRemove);
        GetCurrentTankStage().RemoveEgg(eggToRemove);
        SaveTank();
    }
    
    public void Toggle(bool status)
    {
        cam.gameObject.SetActive(status);
        adCrab.SetActive(status);
        fishContainer.gameObject.SetActive(status);

        // Every level and skin stage is hidden first, so only the current stage is shown
        // afterwards.
        for (int i = 0; i < tankLevels.Length; i++)
        {
            tankLevels[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < tankSkins.Length; i++)
        {
            tankSkins[i].gameObject.SetActive(false);
        }
        
        GetCurrentTankStage().gameObject.SetActive(status);
        // Re-initializes the stage with the shared egg list so its podiums match the eggs.
        GetCurrentTankStage().Init(activeHatchingEggs);
        GetCurrentTankStage().treasureChest.RefreshArt();

        if (status)
        {
            // Spawns only characters unlocked since the last spawn, because loadedFish skips the
            // rest.
            SpawnAllUnlockedFish();
            UIEggScreen.instance.Init();
        }

        if (status)
        {
            // The touch handlers are subscribed on show and removed on hide, so they pair with
            // Toggle(true) and Toggle(false) calls.
            InputHandler.onTouchDown += OnTouchDown;
            InputHandler.onTouchUp += OnTouchRelease;
        }
        else
        {
            InputHandler.onTouchDown -= OnTouchDown;
            InputHandler.onTouchUp -= OnTouchRelease;
        }
    }

    private void Awake()
    {
        instance = this;
        // Locators must exist before the first Update reads cameraLocators.
        chestAnim = tankChest.GetComponentInChildren<Animator>();
        InitCameraLocators();
    }


    private void InitCameraLocators()
    {
        // Starts the eased position from where the camera already is.
        cameraPos = cameraTrans.position;

        // Passing true includes inactive locators. The array has one slot per locator, so only
        // positionIDs from 0 to count-1 get placed; if two share an ID the later one wins, and a
        // slot with no match stays null.
        CameraLocator[] posArr = cameraLocatorContainer.GetComponentsInChildren<CameraLocator>(true);
        cameraLocators = new CameraLocator[posArr.Length];
        for (int i = 0; i < cameraLocators.Length; i++)
        {
            for (int j = 0; j < posArr.Length; j++)
            {
                if ((int)posArr[j].positionID == i)
                {
                    cameraLocators[i] = posArr[j];
                }
            }
        }
        // Initial target is the main menu locator.
        SetFishtankCamera(CameraPositions.MainMenu);
    }
    
	// Use this for initialization
	void Start () {
        Init();
	}

    private void Init()
    {
        // Guarded so Start and GetEggCount can both call it while the load runs once.
        if (!initialized)
        {
            LoadTank();
            // Example: a tank at (10,0) with a rect position of (-2,1) puts the swim center at
            // (8,1).
            swimmingRect.center = IcyUtils.xy(transform.position) + swimmingRect.position;
            SpawnAllUnlockedFish();

            GetCurrentTankStage().Init(activeHatchingEggs);
            GetCurrentTankStage().treasureChest.Init();

            // Give a first time game a 5 minute window before the ad crab appears
            if (!PlayerPrefs.HasKey("AdCrabTime"))
            {
                PlayerPrefs.SetString("AdCrabTime", TimeValidator.Instance.GetRealTime().AddMinutes(5).ToString());
            }

            initialized = true;
        }
    }

    /// <summary>
    /// For each new character this creates an empty object at the swim center, adds a
    /// FishTankSwimmingFish (whose Init loads saved state and spawns art), and registers it with
    /// UpgradeUI. It then copies this object's layer onto it.
    /// </summary>
    public void SpawnAllUnlockedFish()
    {
        var fishList = CharacterSelect.GetUnlockedCharacters();
        int count = fishList.Length;
        for (int i = 0; i < count; i++)
        {
            if (!loadedFish.Contains(fishList[i].name))
            {
                loadedFish.Add(fishList[i].name);
                CharacterArt artRef = fishList[i].artObj;

                GameObject go = new GameObject();
                go.transform.SetParent(fishContainer, false);
                go.transform.position = swimmingRect.center;
                FishTankSwimmingFish fishTankFish = go.AddComponent<FishTankSwimmingFish>();
                fishTankFish.Init(this, swimmingRect, fishList[i], minFishScale, maxFishScale);
                tankFishList.Add(fishTankFish);
                UpgradeUI.instance.AddFishToUpgradeUI(fishTankFish);
                go.SetActive(true);
                IcyUtils.ChangeLayersRecursively(go, this.gameObject.layer);
            }
        }
    }
	
    private void OnEnable()
    {
        // Drag input is handled only while this component is enabled.
        InputHandler.onTouchMoveDelta += DragCamera;
    }

    private void OnDisable()
    {
        InputHandler.onTouchMoveDelta -= DragCamera;
    }

    // Update is called once per frame
    void Update () {

        // SmoothStep eases by the cubic of t = deltaTime * scrollSpeed each frame, so values
        // approach the target gradually. Example: t = 0.1 gives a factor of 0.028, so x moves from
        // 0 to 0.28 toward 10 in that frame. z is left unchanged.
        cam.orthographicSize = Mathf.SmoothStep(cam.orthographicSize, cameraLocators[currentCameraPosID].orthoSize, Time.deltaTime * ScreenScroller.Instance.scrollSpeed);

        cameraPos.x = Mathf.SmoothStep(cameraPos.x, cameraTargetPos.x, Time.deltaTime * ScreenScroller.Instance.scrollSpeed);
        cameraPos.y = Mathf.SmoothStep(cameraPos.y, cameraTargetPos.y, Time.deltaTime * ScreenScroller.Instance.scrollSpeed);

        cameraTrans.position = cameraPos;
    }

    public void MoveCamera(int currentIndex, float offset)
    {
        // Places the camera between locator currentIndex and its neighbour on the side given by
        // the sign of offset, at fraction |offset|. Example: locators at x=0 and x=20 with offset
        // 0.25 give x=5.
        Vector3 targetPos = cameraLocators[currentIndex].transform.position;
        Vector3 nextPos = cameraLocators[offset > 0f ? currentIndex + 1 : currentIndex - 1].transform.position;

        // x is unclamped, so |offset| above 1 overshoots past the neighbour; y is clamped. Update
        // then eases on from here toward cameraTargetPos.
        cameraPos.x = Mathf.LerpUnclamped(targetPos.x, nextPos.x, Mathf.Abs(offset));
        cameraPos.y = Mathf.Lerp(targetPos.y, nextPos.y, Mathf.Abs(offset));

        cameraTrans.position = cameraPos;
    }

    /// <summary>
    /// Used for when the player enters the feed screen or the tank screen, to set the camera's position
    /// </summary>
    /// <param name="_position"></param>
    public void SetFishtankCamera(CameraPositions _position)
    {
        if (_position == CameraPositions.Feed)
        {
            FTUEManager.instance.ShowScreenIfNecessary("FTUE_Feeding_FeedFish");
        }
        else if (_position == CameraPositions.Fishtank)
        {
            FTUEManager.instance.ShowScreenIfNecessary("FTUE_Tank_GenerateCoins");
        }

        // The enum value doubles as the locator index.
        currentCameraPosID = (int)_position;
        cameraTargetPos = cameraLocators[currentCameraPosID].transform.position;
    }

    /// <summary>
    /// Used when the player is dragging the camera, to move us around the tank
    /// </summary>
    /// <param name="moveDelta"></param>
    private void DragCamera(Vector2 moveDelta)
    {
        // Horizontal velocity is the negated drag delta scaled by movementSpeed.
        camVelocity.x = -moveDelta.x * movementSpeed;
    }



    public void LockCamera(Vector3 position)
    {
        // Records the x to hold, switches to Locked, and restarts the selection timer.
        xTargetPos = position.x;
        currentState = fishTankCamStates.Locked;
        selectedLerpTimer = 0;
    }

    public void UnlockCamera()
    {
        currentState = fishTankCamStates.FreeMovement;

        camVelocity.x = 0;
    }

    public void SaveTank()
    {
        // Format is "level;egg;egg;". Example: level 2 with one egg gives "2;<egg>;".
        // Egg.Serialize output must not contain ';' or the split in LoadTank breaks.
        string saveString = string.Empty;
        saveString += tankLevel + ";";
        for (int i = 0; i < activeHatchingEggs.Count; i++)
        {
            saveString += activeHatchingEggs[i].Serialize();
            saveString += ";";
        }
        PlayerPrefs.SetString("fishTankSave", saveString);
        PlayerPrefs.Save();
    }

    public void LoadTank()
    {
        string loadString = PlayerPrefs.GetString("fishTankSave");
        // With no save, only the fish food maximum is set. tankLevel stays 0, no eggs load, and no
        // stage is activated here.
        if (string.IsNullOrEmpty(loadString))
        {
            Inventory.Currencies.Set(Inventory.CurrencyTypes.FishFood_Max, SettingsContainer.Get.maxFishFoodFromTankOne);
            return;
        }
        string[] split = loadString.Split(';');
        int index = 0;
        
        // The first field is the level, and int.Parse throws if it is malformed.
        tankLevel = int.Parse(split[index++]);
        // Runs after the level is known because the maximum depends on it.
        UpdateMaxFishFood();
        // The trailing ';' leaves an empty last field, which is skipped. Eggs are appended without
        // clearing the list.
        for (int i = index; i < split.Length; i++)
        {
            if (!string.IsNullOrEmpty(split[i]))
            {
                Egg loadedEgg = JsonUtility.FromJson<Egg>(split[i]);
                loadedEgg.Init();
                activeHatchingEggs.Add(loadedEgg);
            }
        }

        for (int i = 0; i < tankLevels.Length; i++)
        {
            tankLevels[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < tankSkins.Length; i++)
        {
            tankSkins[i].gameObject.SetActive(false);
        }

        GetCurrentTankStage().gameObject.SetActive(true);
        GetCurrentTankStage().Init(activeHatchingEggs);
        GetCurrentTankStage().treasureChest.RefreshArt();
        // The UI may not exist yet during the load, so it is refreshed only if present.
        if (FishTankUI.instance)
        {
            FishTankUI.instance.RefreshUI();
        }
    }

    /// <summary>
    /// Gets a random egg rarity. can change this to weight the results
    /// </summary>
    /// <returns></returns>
    public Egg.Rarity GetRandomEggRarity()
    {
        // The int overload of Random.Range excludes its maximum, so Count itself is never picked
        // and each real rarity is equally likely.
        return (Egg.Rarity)UnityEngine.Random.Range(0, (int)Egg.Rarity.Count);
    }

    public void AddNewEgg(Action callback)
    {
        // Finds the smallest unused ID by restarting the scan after each match. Example: IDs
        // [0,2,1] step id 0 to 1, then 2, then 3, and the final scan finds no match, so the result
        // is 3.
        int id = 0;

        for (int i = 0; i <  activeHatchingEggs.Count; i++)
        {
            if (activeHatchingEggs[i].ID == id)
            {
                id++;
                i = -1;
            }
        }

        // When no podium is free, nothing is added and callback is never invoked.
        if (activeHatchingEggs.Count < GetCurrentTankStage().GetPodiumCount())
        {
            TimeValidator.Instance.TimeBasedAction(() =>
            {
                Egg egg = new Egg();
                int eggsUnlocked = PlayerPrefs.GetInt("EggsUnlocked", 0);
                // The first eggs take the preset rarities in order; after those run out, rarity is
                // random.
                if (eggsUnlocked < SettingsContainer.Get.presetUnlockRarities.Length)
                {
                    egg.eggRarity = SettingsContainer.Get.presetUnlockRarities[eggsUnlocked];
                }
                else
                {
                    egg.eggRarity = GetRandomEggRarity();
                }

                // The very first egg unlocks immediately. Later eggs wait unlockTimers[rarity]
                // minutes.
                if (eggsUnlocked > 0)
                {
                    egg.unlockTime = TimeValidator.Instance.GetRealTime().AddMinutes(SettingsContainer.Get.unlockTimers[(int)egg.eggRarity]);
                }
                else
                {
                    egg.unlockTime = TimeValidator.Instance.GetRealTime();
                }

                // id was chosen when AddNewEgg was called, before this action runs.
                egg.ID = id;
				
                activeHatchingEggs.Add(egg);

                GetCurrentTankStage().SpawnEgg(egg);

                PlayerPrefs.SetInt("EggsUnlocked", eggsUnlocked + 1);

                SaveTank();
                callback();
            });
        }
    }

    /// <summary>
    /// Call whenever the tank level changes, including on save load.
    /// Sets the fish food maximums, as well as adding an additional amount for any mega tins purchased
    /// </summary>
    public void UpdateMaxFishFood()
    {
        // Tank levels of 3 and above use the tank-two maximum. Example: level 3 with the mega tin
        // bought gives maxFishFoodFromTankTwo + maxFishFoodFromIAP.
        int amount = tankLevel >= 3 ? SettingsContainer.Get.maxFishFoodFromTankTwo : SettingsContainer.Get.maxFishFoodFromTankOne;
        bool purchased = PlayerPrefs.GetInt("MegaTinPurchased", 0) == 1;
        if (purchased)
        {
            amount += SettingsContainer.Get.maxFishFoodFromIAP;
        }
        Inventory.Currencies.Set(Inventory.CurrencyTypes.FishFood_Max, amount);
    }

    public void LevelUp()
    {
        tankLevel++;
        SaveTank();
        UpdateMaxFishFood();
        // Hiding and showing again swaps in the new level's stage, moves the eggs onto it, and
        // spawns any new fish.
        Toggle(false);
        Toggle(true);

        UpdateActiveChest();
    }

    public void UpdateActiveChest()
    {
        GetCurrentTankStage().treasureChest.RefreshArt();
    }
    
    public FishTankSwimmingFish GetTankFish(CharacterLoaderScriptable fish)
    {
        for (int i = 0; i < tankFishList.Count; i++)
        {
            // Matches by reference and returns null if no fish uses that character.
            if (tankFishList[i].CharArt == fish)
            {
                return tankFishList[i];
            }
        }
        return null;
    }

    public FishTankSwimmingFish GetTankFish(int id)
    {
        // Indexes by spawn order, and throws when id is out of range.
        return tankFishList[id];
    }

    public int GetCoinsPerMinute()
    {
        int result = 0;

        for (int i = 0; i < tankFishList.Count; i++)
        {
            // Uses the fish's TankLevel (level / 3). Example: a fish at level 4 adds the level-2
            // rate. Values outside 0–3 add nothing.
            switch (tankFishList[i].TankLevel)
            {
                case 0:
                    result += SettingsContainer.Get.fishCoinsPerMinuteLevel1;
                    break;
                case 1:
                    result += SettingsContainer.Get.fishCoinsPerMinuteLevel2;
                    break;
                case 2:
                    result += SettingsContainer.Get.fishCoinsPerMinuteLevel3;
                    break;
                case 3:
                    result += SettingsContainer.Get.fishCoinsPerMinuteLevel4;
                    break;
            }
        }
        return result;
    }

    private void OnApplicationQuit()
    {
        // Saves the tank and every fish so elapsed coin time and levels persist.
        SaveTank();

        for (int i = 0; i < tankFishList.Count; i++)
        {
            tankFishList[i].SaveFishState();
        }
    }

    public bool IsChestFull()
    {
        return GetCurrentTankStage().treasureChest.IsChestFull();
    }

    public bool HasEmptyPodium()
    {
        return activeHatchingEggs.Count < GetCurrentTankStage().GetPodiumCount();
    }

    public bool IsAdCrabBlockingInput()
    {
        return adCrabUsed;
    }
    
    public void CollectAdCrab()
    {
        // Acts only when no crab flow is running and the main menu is on screen. The flag is set
        // before the popup, so further taps are ignored.
        if (!adCrabUsed && PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu))
        {
            adCrabUsed = true;

            string adText = LocManager.Instance.Get(LocManager.Categories.Menu, "Watch an ad for # coins?");
            // "#" in the localized text is replaced by the coin reward.
            adText = adText.Replace("#", coinsFromAdCrab.ToString());

            PopupMessageBase.PopupInfo infoBox = new PopupMessageBase.PopupInfo(null, null, adText, String.Empty,
            PopupWindowContainer.PopupIDs.AdCrab,
            () =>
            {
                ShowAdCrabAd();
            },
            () =>
            {
                Debug.Log("AdCrabUsed set to false in CollectAdCrab (line 600)");
                adCrabUsed = false;
            });
            PopupWindowUI.instance.PopupOrQueue(infoBox);
        }
    }

    /// <summary>
    /// Show the ad, pass the reward if needed
    /// </summary>
    public void ShowAdCrabAd()
    {
        // Only the first callback pays out; the other two just clear the flag so the crab can be
        // tapped again.
        AdManager.ShowVideoAd(() =>
        {
            GiveAdCrabCoins();
        },
        () =>
        {
            Debug.Log("AdCrabUsed set to false in ShowAdCrabAd (line 614)");
            adCrabUsed = false;
        },
        () =>
        {
            Debug.Log("AdCrabUsed set to false in ShowAdCrabAd (line 619)");
            adCrabUsed = false;
        }
        );
    }

    public void GiveAdCrabCoins()
    {
        // Reset the timer prior to handing out the reward, because this player wants all the coins
        PlayerPrefs.SetString("AdCrabTime", TimeValidator.Instance.GetRealTime().AddMinutes(5).ToString());
        // Coins are added after the timer reset.
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, coinsFromAdCrab);
        Debug.Log("AdCrabUsed set to false in ShowAdCrabAd (line 632)");
        adCrabUsed = false;
    }

}
