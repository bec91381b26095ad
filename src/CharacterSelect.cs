/*
 * Runs a scrolling character picker. Awake fills a scroll content with one item per
 * CharacterArtLoader character and adds a blank spacer item at each end. Start sizes the scroll
 * snap and gives it UpdateCurrentCharacter as the callback that takes a character index. That
 * method refreshes the name, rarity, ability indicators and select or buy buttons, then recomputes
 * the feeding progress of the character's tank fish; Update animates that progress and evolves the
 * fish when the bar fills. A static list of unlocked names, stored in PlayerPrefs as one
 * semicolon-joined string, is shared by the static helpers and the button logic, and selecting
 * stores the name under "selectedCharacter".
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityExtensions;

public class CharacterSelect : MonoBehaviour
{
	/// <summary>
	/// Reads the static list, so it counts whatever LoadUnlockedCharacters and AddUnlockedCharacter
	/// have added, whether or not an instance exists.
	/// </summary>
	public static int UnlockedCharacterCount => unlockedCharacters.Count;
	
    [SerializeField] private Transform contentParent;
    /// <summary>
    /// Serves as the template for both the character items and the two blank spacers;
    /// PopulateCharacterSelections skips it when clearing contentParent, so it can sit under that
    /// parent.
    /// </summary>
    [SerializeField] private GameObject fishScrollItem; //object to instantiate
    [SerializeField] private Transform evolutionContentParent;

    [SerializeField] private ScrollSnap scrollSnapScript;
    [SerializeField] private float charScale = 1.0f;
    [SerializeField] private float evolutionScale = 1.0f;

    [SerializeField] private ShrinkScrollEdgeItems scrollShrink;
    [SerializeField] private Transform characterLevelUpContainer;

    [SerializeField] private Text nameField;
    [SerializeField] private Text subNameField;
    /// <summary>
    /// Indexed by the integer value of a character's rarity in UpdateCurrentCharacter, so it needs
    /// an entry for every rarity value used.
    /// </summary>
    [SerializeField] private Color[] rarityColours;

    [SerializeField] private RectTransform tickTrans;
    [SerializeField] private Button selectButton;
    [SerializeField] private GameObject selectedButton;

    [SerializeField] private Button buyCashButton;
    [SerializeField] private Text buyCashText;
    [SerializeField] private Text numLevelText;
    [SerializeField] private GameObject maxLevelLabel;

    /// <summary>
    /// Entry i is set "Filled" when i is below the shown fish's TankLevel; see updateAbilities.
    /// </summary>
    [SerializeField] private Animator[] abilityAnimators;
    [SerializeField] private Image levelUpAbilityIcon;
    [SerializeField] private Text levelUpAbilityTitle;

    [SerializeField] private Button cannotAffordButton;

    [SerializeField] private Button adPurchaseButton;
    [SerializeField] private Text adPurchaseText;

    [SerializeField] private Material lockedMat;
    [SerializeField] private Material unlockedMat;

    [SerializeField] private Button feedButton;
    [SerializeField] private CanvasGroup feedButtonCanvasGroup;
    [SerializeField] private Button buyFoodButton;
    [SerializeField] private Text feedAmountText;
    /// <summary>
    /// Upper limit on what one Feed call spends; CheckForInsufficientFood lowers it to the food
    /// still missing for the next evolution.
    /// </summary>
    [SerializeField] private int feedAmountPerFeed;
    [SerializeField] private float disabledFeedButtonAlpha;
    /// <summary>
    /// Set by CheckForInsufficientFood and spent by Feed, so Feed relies on that having run for the
    /// character now shown.
    /// </summary>
    private int feedAmount;

    private CharacterLoaderScriptable currentCharArt;
    private GameObject levelUpCharacter;
    /// <summary>
    /// Assigned in Awake; the static AddUnlockedCharacter and CharacterUnlock reach the live picker
    /// through it and check it for null.
    /// </summary>
    public static CharacterSelect instance = null;
    private float totalSize;
    private int charCount;
    private float intervals;

    private float offset;
    private int currentCharacterID;

    /// <summary>
    /// One entry per character in CharacterArtLoader order, so the array index equals the character
    /// ID; the spacers have no entry.
    /// </summary>
    private FishScrollItem[] fishScrollItems;

    /// <summary>
    /// The tank fish returned by FishTank.GetTankFish for the shown character; when null, the feed
    /// button is hidden, the bar targets 0 and the label reads "LEVEL 1".
    /// </summary>
    private FishTankSwimmingFish currentUpgradeableFish;

    /// <summary>
    /// Unlocked character names shared by all static helpers; AddUnlockedCharacter and
    /// LoadUnlockedCharacters both skip names already present, so it holds no duplicates.
    /// </summary>
    private static List<string> unlockedCharacters = new List<string>();

    // Feeding currency type to use
    [Header("FeedingCurrency")] [SerializeField]
    private Inventory.CurrencyTypes currencyType;

    [SerializeField] private GameObject fishLevelUpOverlay;

    [SerializeField] private Slider foodFillBar;

    /// <summary>
    /// The displayed bar value, which chases targetFillValue in Update; the target is the fish's
    /// food used divided by the food needed for its next level.
    /// </summary>
    private float currentLevelFillValue;
    private float targetFillValue;

    void Awake()
    {
        // Runs before instance is set and before Start, so the scroll items exist when Start
        // measures contentParent.
        PopulateCharacterSelections();
        instance = this;
    }

    /// <summary>
    /// Refreshes the panel for currentCharacterID, the character under the current scroll position;
    /// UpdateCurrentCharacter resets currentCharArt from that ID.
    /// </summary>
    public void Open()
    {
        currentCharArt = CharacterArtLoader.GetArtObj(PlayerPrefs.GetString("selectedCharacter"));
        UpdateCurrentCharacter(currentCharacterID);
    }


    void OnEnable()
    {
    }

    void Start()
    {
        // Child width times child count. With items 200 wide, 10 characters and the two spacers
        // (12 children), totalSize starts at 2400, intervals becomes 2400 / 12 = 200, and
        // totalSize is reset to 200 * 10 = 2000.
        totalSize = contentParent.GetChild(0).GetComponent<RectTransform>().rect.width * contentParent.transform.childCount;
        intervals = totalSize / (CharacterArtLoader.Count + 2);
        totalSize = intervals * (CharacterArtLoader.Count);

        // The last index passed is Count - 1, so the snap range covers the characters only, not
        // the spacers.
        scrollSnapScript.Init(totalSize, intervals, CharacterArtLoader.Count - 1, UpdateCurrentCharacter);

        for (int i = 0; i < CharacterArtLoader.Count; i++)
        {
            // Finds the index of the saved name, falling back to the first character's name when
            // nothing is saved; if no name matches, currentCharacterID keeps its prior value (0 on
            // first run).
            if (CharacterArtLoader.GetArtObj(i).name == PlayerPrefs.GetString("selectedCharacter", CharacterArtLoader.GetArtObj(0).name))
            {
                currentCharacterID = i;
                break;
            }
        }

        UpdateCurrentCharacter(currentCharacterID);
        // Moves the scroll to the chosen character after the panel has been filled for it.
        scrollSnapScript.SetScrollPos(currentCharacterID);
        scrollShrink.Initialize();
        updateAbilities();
    }

    private void Update()
    {
        // Evolution fires only for a fish below tank level 3 whose target fill has reached 1, and
        // only once the animated bar has also reached 1. The overlay is shown before Evolve, so
        // its ability text reflects the pre-evolve TankLevel. UpdateCurrentCharacter then
        // recomputes targetFillValue for the new level.
        if (currentUpgradeableFish != null)
        {
            if (currentUpgradeableFish.TankLevel < 3)
            {
                if (targetFillValue >= 1.0f)
                {
                    if (Mathf.Approximately(currentLevelFillValue, 1f))
                    {
                        ShowLevelUpOverlay();

                        currentUpgradeableFish.Evolve();
                        UpdateCurrentCharacter(currentCharacterID);
                    }
                }
            }
        }

        if (!Mathf.Approximately(currentLevelFillValue, targetFillValue))
        {
            // Moves at most 0.05 per frame, so a full sweep from 0 to 1 takes 20 frames.
            currentLevelFillValue = Mathf.MoveTowards(currentLevelFillValue, targetFillValue, 0.05f);
        }

        foodFillBar.value = currentLevelFillValue;
    }

    /// <summary>
    /// Replaces any earlier level-up model with a fresh copy of the first child of the character's
    /// level-0 art, on the UI layer. The switch picks the ability icon and title from TankLevel
    /// before Evolve runs: 0 gives speed, 1 health and 2 EggXP. Main nav and currency panels stay
    /// hidden until LevelUpOverlayComplete.
    /// </summary>
    private void ShowLevelUpOverlay()
    {
        if (levelUpCharacter != null)
        {
            Destroy(levelUpCharacter);
            levelUpCharacter = null;
        }
        levelUpCharacter = Instantiate(CharacterArtLoader.GetArtObj(currentCharacterID).artObj.characterArtLevels[0].artGO.transform.GetChild(0).gameObject);
        levelUpCharacter.transform.SetParent(characterLevelUpContainer, false);
        IcyUtils.ChangeLayersRecursively(levelUpCharacter, LayerMask.NameToLayer("UI"));

        levelUpCharacter.transform.localScale *= charScale;

        AudioController.Play("UI_Upgrade");

        switch (currentUpgradeableFish.TankLevel)
        {
            case 0:
                levelUpAbilityIcon.sprite = Resources.Load("Icn_Ability_Speed", typeof(Sprite)) as Sprite;
                LocManager.Instance.SetText(levelUpAbilityTitle, LocManager.Categories.Menu, "Speed Boost");
                break;
            case 1:
                levelUpAbilityIcon.sprite = Resources.Load("Icn_Ability_Health", typeof(Sprite)) as Sprite;
                LocManager.Instance.SetText(levelUpAbilityTitle, LocManager.Categories.Menu, "Health Boost");
                break;
            case 2:
                levelUpAbilityIcon.sprite = Resources.Load("Icn_Ability_DoubleXP", typeof(Sprite)) as Sprite;
                LocManager.Instance.SetText(levelUpAbilityTitle, LocManager.Categories.Menu, "EggXP Boost");
                break;
        }

        fishLevelUpOverlay.SetActive(true);
        PanelManager.Instance.DisableScreen(PanelID.MainNav);
        PanelManager.Instance.DisableScreen(PanelID.Currency);
    }

    /// <summary>
    /// Reverses ShowLevelUpOverlay: re-enables the two panels it disabled and hides the overlay.
    /// </summary>
    public void LevelUpOverlayComplete()
    {
        PanelManager.Instance.EnableScreen(PanelID.MainNav);
        PanelManager.Instance.EnableScreen(PanelID.Currency);
        fishLevelUpOverlay.SetActive(false);
    }


    /// <summary>
    /// Merges saved names into the static list rather than replacing it. Empty segments, such as
    /// the one after the trailing ';', and names already present are skipped, so "A;B;" adds A and
    /// B.
    /// </summary>
    static public void LoadUnlockedCharacters()
    {
        var unlocks = PlayerPrefs.GetString("unlockedCharacters");
        var list = unlocks.Split(';');

        for (int i = 0; i < list.Length; i++)
        {
            if (string.IsNullOrEmpty(list[i]))
                continue;

            if (unlockedCharacters.Contains(list[i]))
                continue;

            unlockedCharacters.Add(list[i]);
        }
    }

    /// <summary>
    /// Appends each name followed by ';', so ["A","B"] becomes "A;B;", the format
    /// LoadUnlockedCharacters splits; PlayerPrefs.Save writes it at once.
    /// </summary>
    static public void SaveUnlockedCharacters()
    {
        var fullString = string.Empty;
        for (int i = 0; i < unlockedCharacters.Count; i++)
        {
            fullString += unlockedCharacters[i];
            fullString += ";";
        }

        PlayerPrefs.SetString("unlockedCharacters", fullString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Does nothing for an already unlocked name. Otherwise it records and saves the name, then
    /// refreshes the picker's material, the tank's fish and the tank UI, each only when that
    /// instance exists.
    /// </summary>
    static public void AddUnlockedCharacter(string charName, Egg.Rarity characterRarity)
    {
        if (unlockedCharacters.Contains(charName))
            return;

        unlockedCharacters.Add(charName);
        CharacterArtLoader.UnlockedCharacter(charName);
        SaveUnlockedCharacters();

        if (instance != null)
            instance.UpdateLockMaterial(charName);

        if (FishTank.instance != null)
            FishTank.instance.SpawnAllUnlockedFish();

        if (FishTankUI.instance != null)
            FishTankUI.instance.RefreshUI();
    }

    /// <summary>
    /// Returns Unlocked only for names in the static list, and Locked for everything else.
    /// </summary>
    public static CharacterLockState IsCharacterUnlocked(string charName)
    {
        return unlockedCharacters.Contains(charName) ? CharacterLockState.Unlocked : CharacterLockState.Locked;
    }

    public static CharacterLoaderScriptable[] GetUnlockedCharacters()
    {
        return CharacterArtLoader.GetArtObj(unlockedCharacters.ToArray());
    }

    /// <summary>
    /// Maps each character name to the model placed under its scroll item.
    /// PopulateCharacterSelections fills it once; UpdateLockMaterial and SelectCharacter(string)
    /// read it. A repeated name in CharacterArtLoader would make Dictionary.Add throw.
    /// </summary>
    Dictionary<string, GameObject> characterMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Children are destroyed back to front so the remaining indices stay valid. DestroyImmediate
    /// removes them at once, so they no longer count as children when Start measures the content.
    /// </summary>
    void PopulateCharacterSelections()
    {
        int charCount = CharacterArtLoader.Count;


        var length = contentParent.childCount;
        for (int i = 0; i < length; i++)
        {
            //Destroy Children
            if (contentParent.GetChild(length - 1 - i).gameObject != fishScrollItem)
                DestroyImmediate(contentParent.GetChild(length - 1 - i).gameObject);
        }

        // Spawn a blank space before the first character
        // Needs destroying the scroll components, or they will shrink themselves
        var emptyScrollSpace = Instantiate(fishScrollItem.gameObject, contentParent);
        Destroy(emptyScrollSpace.GetComponent<ScollShrinkItem>());
        Destroy(emptyScrollSpace.GetComponent<FishScrollItem>());

        // Spawn in the characters
        fishScrollItems = new FishScrollItem[charCount];
        // Each character model is the first child of its level-0 art, moved to the UI layer and
        // scaled by charScale. SetSiblingIndex(i + 1) places item i just after the leading spacer.
        for (int i = 0; i < charCount; i++)
        {
            var fishItem = Instantiate(fishScrollItem.gameObject, contentParent);
            fishScrollItems[i] = fishItem.GetComponent<FishScrollItem>();

            var character = Instantiate(CharacterArtLoader.GetArtObj(i).artObj.characterArtLevels[0].artGO.transform.GetChild(0).gameObject);
            character.transform.SetParent(fishScrollItems[i].fishParent, false);
            IcyUtils.ChangeLayersRecursively(character, LayerMask.NameToLayer("UI"));

            character.transform.localScale *= charScale;
            fishItem.transform.SetSiblingIndex(i + 1);
            fishItem.name = "Visual " + i;

            var charMats = character.GetComponentsInChildren<Renderer>();

            // Assigns through sharedMaterial, so every renderer of the model uses the one
            // lockedMat or unlockedMat asset rather than a per-renderer copy.
            var characterLockMaterial = IsCharacterUnlocked(CharacterArtLoader.GetArtObj(i).name) == CharacterLockState.Unlocked ? unlockedMat : lockedMat;
            for (int mats = 0; mats < charMats.Length; mats++)
            {
                charMats[mats].sharedMaterial = characterLockMaterial;
            }

            characterMap.Add(CharacterArtLoader.GetArtObj(i).name, character);

            // Parents the tick to the saved character's item; if no character matches the saved
            // name, the tick stays where it was.
            if (PlayerPrefs.GetString("selectedCharacter") == CharacterArtLoader.GetArtObj(i).name)
            {
                tickTrans.SetParent(fishScrollItems[i].fishParent, false);
            }
        }

        // Spawn a blank space after the last character
        // Needs destroying the scroll components, or they will shrink themselves
        var emptyScrollSpace2 = Instantiate(fishScrollItem.gameObject, contentParent);
        Destroy(emptyScrollSpace2.GetComponent<ScollShrinkItem>());
        Destroy(emptyScrollSpace2.GetComponent<FishScrollItem>());
        // Index charCount + 1 puts the trailing spacer right after the last character item.
        emptyScrollSpace2.transform.SetSiblingIndex(charCount + 1);
    }

    /// <summary>
    /// Throws KeyNotFoundException for a name that was not in characterMap when
    /// PopulateCharacterSelections ran.
    /// </summary>
    void UpdateLockMaterial(string characterName)
    {
        var character = characterMap[characterName];

        var charMats = character.GetComponentsInChildren<Renderer>();

        var characterLockMaterial = IsCharacterUnlocked(characterName) == CharacterLockState.Unlocked ? unlockedMat : lockedMat;
        for (int mats = 0; mats < charMats.Length; mats++)
        {
            charMats[mats].sharedMaterial = characterLockMaterial;
        }
    }

    /// <summary>
    /// Reapplies the lock material for every character, looked up by name in CharacterArtLoader
    /// order.
    /// </summary>
    void UpdateAllLockMaterials()
    {
        var length = CharacterArtLoader.Count;
        for (int i = 0; i < length; i++)
        {
            UpdateLockMaterial(CharacterArtLoader.GetArtObj(i).name);
        }
    }

    /// <summary>
    /// Clears evolutionContentParent back to front. Destroy is deferred, so old children remain
    /// until the frame ends. For each art level it then adds an empty RectTransform panel holding
    /// that level's first art child at evolutionScale, on the UI layer.
    /// </summary>
    void PopulateEvolutions(int charID)
    {
        //Evolutions
        currentCharArt = CharacterArtLoader.GetArtObj(charID);
        var length = evolutionContentParent.childCount;
        for (int i = 0; i < length; i++)
        {
            //Destroy Children
            Destroy(evolutionContentParent.GetChild(length - 1 - i).gameObject);
        }

        length = currentCharArt.artObj.characterArtLevels.Length;
        for (int i = 0; i < length; i++)
        {
            //Make a base
            var basePanel = new GameObject();
            basePanel.AddComponent<RectTransform>();
            basePanel.transform.SetParent(evolutionContentParent);
            basePanel.transform.localScale = Vector3.one;
            basePanel.transform.localPosition = Vector3.zero;

            var evolution = Instantiate(currentCharArt.artObj.characterArtLevels[i].artGO.transform.GetChild(0).gameObject, basePanel.transform);
            evolution.transform.localScale = Vector3.one * evolutionScale;
            IcyUtils.ChangeLayersRecursively(basePanel, LayerMask.NameToLayer("UI"));
        }
    }

    public void UpdateCurrentCharacter(int charID)
    {
        currentCharArt = CharacterArtLoader.GetArtObj(charID);
        //Text updates
        nameField.text = CharacterArtLoader.GetArtObj(charID).name;

        LocManager.Instance.SetText(subNameField, LocManager.Categories.Menu, CharacterArtLoader.GetArtObj(charID).characterRarity.ToString());

        subNameField.color = rarityColours[(int)CharacterArtLoader.GetArtObj(charID).characterRarity];

        //Tick updates
        selectButton.GetComponent<Animator>().Play("Normal", 0, 0);
        // currentCharacterID and currentUpgradeableFish are set before updateAbilities and
        // UpdateCharacterSelectButton, which both read them; the latter ends in
        // CheckForInsufficientFood. The tick sound plays on every call, including calls from Feed
        // and Update.
        currentCharacterID = charID;
        // Needs FishTank.instance to exist when the picker refreshes.
        currentUpgradeableFish = FishTank.instance.GetTankFish(currentCharArt);
        updateAbilities();

        //Selection Logic
        UpdateCharacterSelectButton();
        AudioController.Play("UI_Tick");
    }

    private void updateAbilities()
    {
        if (currentUpgradeableFish != null)
        {
            for (int i = 0; i < abilityAnimators.Length; i++)
            {
                // For example, TankLevel 2 fills animators 0 and 1 and empties the rest.
                bool shouldShow = i < currentUpgradeableFish.TankLevel;
                abilityAnimators[i].SetBool("Filled", shouldShow);
            }
        }
        else
        {
            for (int i = 0; i < abilityAnimators.Length; i++)
            {
                abilityAnimators[i].SetBool("Filled", false);
            }
        }
    }

    /// <summary>
    /// Resets the bar target and recomputes feedAmount and the feed button for the shown fish. For
    /// example, if the curve gives 250 food for the next level, 180 is used and feedAmountPerFeed
    /// is 100, then remaining is 70, feedAmount is 70 and the target is 180 / 250 = 0.72.
    /// </summary>
    public void CheckForInsufficientFood()
    {
        targetFillValue = 0;
        if (currentUpgradeableFish != null)
        {
            if (currentUpgradeableFish.TankLevel < 3)
            {
                // Calculate amount to feed - this must take into account currect amount of food, max food remaining, and max feed per feeding
                float foodRequired = SettingsContainer.Get.foodPerLevelBeforeUpgrade.Evaluate(currentUpgradeableFish.TankLevel + 1);
                // From tank level 4 upward, the food needed is scaled by
                // upgradedFishCostPercentage.
                if (FishTank.instance.GetTankLevel() >= 4)
                    foodRequired *= SettingsContainer.Get.upgradedFishCostPercentage;

                // How much is missing from the next evolution?
                int remainingFood = Mathf.FloorToInt(foodRequired) - currentUpgradeableFish.fishFoodUsed;
                feedAmount = Mathf.Min(feedAmountPerFeed, remainingFood);
                feedAmountText.text = feedAmount.ToString();

                // Calculate how full the bar is initially
                float heightDiff = SettingsContainer.Get.foodPerLevelBeforeUpgrade.Evaluate(currentUpgradeableFish.TankLevel);
                if (FishTank.instance.GetTankLevel() >= 4)
                    heightDiff *= SettingsContainer.Get.upgradedFishCostPercentage;

                // Reaches 1 once fishFoodUsed equals the food required, which is the condition
                // Update waits for before evolving.
                targetFillValue = (float)currentUpgradeableFish.fishFoodUsed / foodRequired;

                // Player has enough to make progress, disable buy button
                if (Inventory.Currencies.Get(currencyType) >= feedAmount)
                {
                    // Confirm normal character - can feed
                    if (currentUpgradeableFish.level < currentCharArt.artObj.characterArtLevels.Length)
                    {
                        // Fully Enable
                        feedButton.gameObject.SetActive(true);
                        feedButtonCanvasGroup.alpha = 1.0f;
                        feedButton.interactable = true;
                    }
                }
                else
                {
                    // Buy button only
                    feedButton.gameObject.SetActive(true);
                    // Shown but greyed and non-interactive when the currency held is below
                    // feedAmount.
                    feedButtonCanvasGroup.alpha = disabledFeedButtonAlpha;
                    feedButton.interactable = false;
                }
            }
            else
            {
                // Fish is max level already, hide the buy food
                targetFillValue = 1.0f;
                feedButton.gameObject.SetActive(false);
            }
        }
        else
        {
            // No fish in the tank for this character, hide the feed button
            targetFillValue = 0;
            feedButton.gameObject.SetActive(false);
        }
    }

    private void JumpToShop()
    {
        // Moves the tank camera to the shop position and switches the scroller to the shop panel.
        FishTank.instance.SetFishtankCamera(CameraPositions.Shop);
        ScreenScroller.Instance.SetCurrentPanel(PanelID.Shop);
    }

    public void Feed()
    {
        // Only a successful Subtract adds food, saves the fish and posts the achievement.
        // UpdateCurrentCharacter then recomputes the target, and Update animates the bar and may
        // evolve the fish. The feed button is hidden whenever there is no tank fish.
        if (Inventory.Currencies.Subtract(currencyType, feedAmount))
        {
            Debug.Log("Feeding ");
            currentUpgradeableFish.fishFoodUsed += feedAmount;
            currentUpgradeableFish.SaveFishState();

            AudioController.Play("UI_Purchase");
            Leaderboards.instance.PostAchievement(Achievement.FeedFish, 100);

            UpdateCurrentCharacter(currentCharacterID);
        }
    }

    public void SelectCharacter()
    {
        // Stores the name, swaps the player's art and moves the tick to this character's item,
        // indexed by currentCharacterID.
        PlayerPrefs.SetString("selectedCharacter", currentCharArt.name);
        Player.instance.SetNewArt(CharacterArtLoader.GetArtObj(currentCharacterID).artObj);
        if (PlayerPrefs.GetString("selectedCharacter") == CharacterArtLoader.GetArtObj(currentCharacterID).name)
        {
            tickTrans.SetParent(fishScrollItems[currentCharacterID].fishParent, false);
        }

        AudioController.Play("UI_Select_T");
        UpdateCharacterSelectButton();
    }

    public void SelectCharacter(string charName)
    {
        // Selects by name, for callers outside the scroll. The tick goes to the parent of the
        // model in characterMap, which is that item's fishParent.
        var character = CharacterArtLoader.GetArtObj(charName);
        PlayerPrefs.SetString("selectedCharacter", character.name);
        Player.instance.SetNewArt(character.artObj);
        if (PlayerPrefs.GetString("selectedCharacter") == character.name)
        {
            tickTrans.SetParent(characterMap[character.name].transform.parent, false);
        }

        AudioController.Play("UI_Select_T");
        UpdateCharacterSelectButton();
    }

    public void PurchaseCharacterIAP()
    {
        // Unlocks and selects only in debug builds; in other builds the call does nothing.
        if (Debug.isDebugBuild)
        {
            AddUnlockedCharacter(currentCharArt.name, currentCharArt.characterRarity);
            SelectCharacter();// selected auto
            UpdateCharacterSelectButton();
        }
    }

    public void PurchaseCharacterAds()
    {
	    // Captured before the ad so the reward goes to the character shown when the ad started,
	    // even if the scroll moves meanwhile.
	    var currentChar = currentCharArt;
        AdManager.ShowVideoAd(() =>
        {
		    // Keeps a per-character counter under "adsWatchedFor_" plus the name, saved after each
		    // completed ad. With AdCost 3, the third ad unlocks the character.
		    var numAdsWatched = PlayerPrefs.GetInt("adsWatchedFor_" + currentChar.name, 0);
            numAdsWatched++;
            PlayerPrefs.SetInt("adsWatchedFor_" + currentChar.name, numAdsWatched);
            PlayerPrefs.Save();

            if (numAdsWatched >= currentChar.AdCost)
            {
                AddUnlockedCharacter(currentChar.name, currentChar.characterRarity);
                UpdateLockMaterial(currentChar.name);
                SelectCharacter(); // selected auto
            }

            UpdateCharacterSelectButton();
        });
    }

    public void UpdateCharacterSelectButton()
    {
        // Returns early until a character has been loaded.
        if (!currentCharArt)
            return;

        // Hides all four buttons first, then shows exactly one state: selected, select, or the
        // purchase options. In the purchase case both the IAP and ads buttons may appear when both
        // flags are set.
        selectButton.gameObject.SetActive(false);
        selectedButton.SetActive(false);
        buyCashButton.gameObject.SetActive(false);
        adPurchaseButton.gameObject.SetActive(false);

        if (PlayerPrefs.GetString("selectedCharacter") == currentCharArt.name)
        {
            selectedButton.SetActive(true);
        }
        else if (unlockedCharacters.Contains(currentCharArt.name))
        {
            selectButton.gameObject.SetActive(true);
        }
        else
        {
            // CASH
            if ((currentCharArt.purchaseCurrencies & PurchaseTypes.IAP) != 0)
            {
                // The IAP option is shown disabled and labelled "Locked".
                buyCashButton.gameObject.SetActive(true);
                buyCashButton.interactable = false;
                LocManager.Instance.SetText(buyCashText, LocManager.Categories.Menu, "Locked");
            }

            // ADS
            if ((currentCharArt.purchaseCurrencies & PurchaseTypes.ADS) != 0)
            {
                adPurchaseButton.gameObject.SetActive(true);
                int numAdsWatched = PlayerPrefs.GetInt("adsWatchedFor_" + currentCharArt.name, 0);
                // Shows progress such as "1/3".
                adPurchaseText.text = numAdsWatched + "/" + currentCharArt.AdCost;
            }
        }

        if (currentUpgradeableFish)
        {
            var curLevel = currentUpgradeableFish.level;
            var maxLevel = currentUpgradeableFish.CharArt.artObj.characterArtLevels.Length;

            // The label is curLevel / 3 + 1, so level 4 reads "LEVEL 2"; at or past the number of
            // art levels, the max label replaces it.
            if (curLevel >= maxLevel)
            {
                maxLevelLabel.SetActive(true);
                numLevelText.gameObject.SetActive(false);
            }
            else
            {
                maxLevelLabel.SetActive(false);
                numLevelText.gameObject.SetActive(true);
                LocManager.Instance.SetText(numLevelText, LocManager.Categories.Menu, "LEVEL " + ((curLevel / 3) + 1));
            }
        }
        else
        {
            maxLevelLabel.SetActive(false);
            numLevelText.gameObject.SetActive(true);
            LocManager.Instance.SetText(numLevelText, LocManager.Categories.Menu, "LEVEL 1");
        }

        // Test to see if they are able to feed the character or need to top it up first
        CheckForInsufficientFood();
    }

    /// <summary>
    /// IDs 0 to 2 choose the speed, health or EggXP text and icon. Any other ID queues a popup with
    /// empty strings and a null sprite.
    /// </summary>
    public void ShowAbilityInfo(int _abilityID)
    {
        string abilityTitle = string.Empty;
        string abilityBody = string.Empty;
        Sprite abilitySprite = null;

        AudioController.Play("UI_Tab");

        switch (_abilityID)
        {
            case 0:
                abilityTitle = "Speed Boost";
                abilityBody = "Increases your speed by 5%";
                abilitySprite = Resources.Load("Icn_Ability_Speed", typeof(Sprite)) as Sprite;
                break;
            case 1:
                abilityTitle = "Health Boost";
                abilityBody = "Reduces your health depletion rate by 5%";
                abilitySprite = Resources.Load("Icn_Ability_Health", typeof(Sprite)) as Sprite;
                break;
            case 2:
                abilityTitle = "EggXP Boost";
                abilityBody = "Increases your Eggsperience gain by 5%";
                abilitySprite = Resources.Load("Icn_Ability_DoubleXP", typeof(Sprite)) as Sprite;
                break;
        }

        PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(abilityTitle, abilitySprite, abilityBody));
    }
}
