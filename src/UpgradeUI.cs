/*
 * Fish upgrade screen with a snap-scrolling strip of fish art, details for the fish in view, and
 * food purchases that feed it. AddFishToUpgradeUI clones a placeholder for each fish and resizes
 * the strip. The scroll snap then reports the visible index to UpdateFishInfo, which sets
 * selectedFish and currIndex. Update eases the fill slider toward targetPercentage; once both
 * reach 1 for a fish below its last art level, it calls LevelUpFishButton, which evolves the
 * fish and rebuilds its art at the same index. addedFish and addedArt are parallel lists that
 * share indices.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradeUI : MonoBehaviour
{
    public static UpgradeUI instance = null;
    private FishTankSwimmingFish selectedFish = null;
    


    [SerializeField] Inventory.CurrencyTypes currencyType;
    [SerializeField] Button buyButton = null;
    [SerializeField] GameObject evolveButton = null;
    [SerializeField] GameObject fishLevelUpOverlay = null;
    [SerializeField] Text nameText = null;
    [SerializeField] Text levelText = null;
    [SerializeField] Text fishNameLevelupText = null;
    [SerializeField] Slider fillImage = null;
    [SerializeField] ScrollSnap scrollSnap;
    [SerializeField] GameObject placeHolder;
    [SerializeField] RectTransform contentParent;
    [SerializeField] Slider amountSlider = null;
    [SerializeField] Text amountToFeedText;
    /// <summary>
    /// Whole amount of food chosen on the amount slider; Purchase spends this amount.
    /// </summary>
    int amountToFeed = 0;
    [SerializeField] float scale;
    int fishCount = 0;
    List<FishTankSwimmingFish> addedFish = new List<FishTankSwimmingFish>();
    List<GameObject> addedArt = new List<GameObject>();

    /// <summary>
    /// Target for the fill slider, from 0 to 1. A value of 1 triggers a level-up once the slider
    /// catches up.
    /// </summary>
    internal float targetPercentage;

    int currIndex;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!Mathf.Approximately(targetPercentage, fillImage.value))
        {
            // Moves at most 0.05 per frame, so an empty bar takes 20 frames to fill.
            fillImage.value = Mathf.MoveTowards(fillImage.value, targetPercentage, 0.05f);
        }

        // Checked every frame; a fish at the last art level keeps a full bar and does not level up.
        if (targetPercentage >= 1 && Mathf.Approximately(1, fillImage.value) && selectedFish.level < selectedFish.CharArt.artObj.characterArtLevels.Length)
        {
            LevelUpFishButton();
        }
    }

    public void AddFishToUpgradeUI(FishTankSwimmingFish fishToAdd)
    {
        fishCount++;

        GameObject newPlaceHolder = Instantiate(placeHolder, placeHolder.transform.parent, false);
        // Fish n gets sibling index n + 1 (the first fish gets 1), which matches the slot
        // UpdateFishArt restores.
        newPlaceHolder.transform.SetSiblingIndex(fishCount);

        // Levels start at 1, so level 1 uses the first entry of characterArtLevels. A level of 0
        // or one above the array length would throw.
        GameObject newArt = Instantiate(fishToAdd.CharArt.artObj.characterArtLevels[fishToAdd.level - 1].meshParent, newPlaceHolder.transform, false);
        newArt.AddComponent<RectTransform>();
        newArt.transform.localScale *= scale;
        newArt.SetActive(true);
        IcyUtils.ChangeLayersRecursively(newArt, LayerMask.NameToLayer("UI"));

        addedFish.Add(fishToAdd);
        addedArt.Add(newPlaceHolder);

        // Increase contentParent size to fit all fish art
        float newSize = contentParent.GetChild(0).GetComponent<RectTransform>().rect.width * contentParent.transform.childCount;
        // The content is split into fishCount + 2 equal chunks and only fishCount of them are
        // kept. For example, with three fish and five children 100 wide, the total is 500, each
        // chunk is 100 and the content is 300. Each chunk equals one child width only when the
        // parent holds exactly two children besides the fish clones.
        float chunkSize = newSize / (fishCount + 2);
        newSize = chunkSize * fishCount;
        // fishCount - 1 is the last snap index, and UpdateFishInfo is the callback that receives
        // the chosen index.
        scrollSnap.Init(newSize, chunkSize, fishCount - 1, UpdateFishInfo);
    }

    void UpdateFishArt(int index)
    {
        // Replaces the art in place by destroying the old placeholder and cloning a new one into
        // the same sibling slot it had.
        Destroy(addedArt[index]);
        GameObject newPlaceHolder = Instantiate(placeHolder, placeHolder.transform.parent, false);
        newPlaceHolder.transform.SetSiblingIndex(index + 1);

        GameObject newArt = Instantiate(addedFish[index].CharArt.artObj.characterArtLevels[addedFish[index].level - 1].meshParent, newPlaceHolder.transform, false);
        newArt.AddComponent<RectTransform>();
        newArt.transform.localScale *= scale;
        newArt.SetActive(true);
        IcyUtils.ChangeLayersRecursively(newArt, LayerMask.NameToLayer("UI"));


        addedArt[index] = newPlaceHolder;
    }

    void UpdateFishInfo(int index)
    {
        // The index comes from the scroll snap or from currIndex and must be within addedFish.
        selectedFish = addedFish[index];
        Debug.Log("Fish " + selectedFish);
        nameText.text = selectedFish.CharArt.name;
        fishNameLevelupText.text = selectedFish.CharArt.name;
        int level = selectedFish.level;
        int levelMax = selectedFish.CharArt.artObj.characterArtLevels.Length;
        UpdateSlider();

        // A fish at the last art level gets a full bar and no buy or evolve button; one below the
        // cap gets them back.
        if (level >= levelMax)
        {
            buyButton.enabled = false;
            targetPercentage = 1;
            evolveButton.SetActive(false);
            buyButton.gameObject.SetActive(false);
        }
        else
        {
            buyButton.enabled = true;
            evolveButton.SetActive(true);
            buyButton.gameObject.SetActive(true);
        }

        currIndex = index;
    }

    /// <summary>
    /// Sets the fill target to the share of its next evolution's food that the selected fish has
    /// eaten, counted as on the character screen.
    /// </summary>
    public void UpdateSlider()
    {
        float foodRequired = SettingsContainer.Get.foodPerLevelBeforeUpgrade.Evaluate(selectedFish.TankLevel + 1);
        if (FishTank.instance.GetTankLevel() >= 4)
            foodRequired *= SettingsContainer.Get.upgradedFishCostPercentage;
        targetPercentage = selectedFish.fishFoodUsed / foodRequired;
    }

    public void OnAmountSliderValueChange(float newVal)
    {
        // Uses the slider value rounded down (7.9 becomes 7) rather than the newVal argument.
        amountToFeed = Mathf.FloorToInt(amountSlider.value);
        amountToFeedText.text = amountToFeed.ToString();
    }

    public void Init(FishTankSwimmingFish _selectedFish)
    {

        if (selectedFish != null) // upgrading a new fish whilst the previous one hasn't stopped eating
        {
            selectedFish.currentState = tankFishStates.Swimming;
        }

        selectedFish = _selectedFish;

        // Scrolls the strip to the given fish; the scroll snap hands its index to UpdateFishInfo.
        scrollSnap.SetScrollPos(addedFish.IndexOf(selectedFish));
    }

    public void LevelUpFishButton()
    {
        // Evolve runs first so the rebuilt art and the info both read the new level.
        selectedFish.Evolve();

        UpdateFishArt(currIndex);
        UpdateFishInfo(currIndex);
        fishLevelUpOverlay.SetActive(true);
    }

    public void Purchase()
    {
        // Only when Subtract returns true is the food added to the fish's total and its state
        // saved.
        if (Inventory.Currencies.Subtract(currencyType, amountToFeed, true))
        {
            selectedFish.fishFoodUsed += amountToFeed;
            selectedFish.SaveFishState();
        }
        else
        {
            Debug.LogError("Not enough " + currencyType.ToString() + " to purchase item. This event is not currently handled", gameObject);
        }
    }

    public void DisableLevelUpOverlay()
    {
        fishLevelUpOverlay.SetActive(false);
    }
}
