/*
 * Shows the egg-hatching progress bar and lets the player unlock a new egg or open the hatch
 * screen once enough egg experience is saved. Init reads the EggEXP and EggEXP_Max currencies to
 * set the slider and label. It shows the info panel only while some rarity still has characters
 * left, and it picks either the progress bar or the claim button. UnlockNewEgg passes
 * UnlockEggLogic to FishTank.AddNewEgg. UnlockEggLogic resets experience to zero, raises the
 * maximum along the settings cost curve and hides the unlock button again. Awake sets the static
 * instance, so the last screen to wake is the one other code reaches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIEggScreen : MonoBehaviour
{
    public static UIEggScreen instance = null;
    [SerializeField] private Text subtitleText;
    [SerializeField] private Slider eggBarFill = null;
    [SerializeField] private Text eggBarText = null;
    [SerializeField] private float expDecayTime = 5.0f;
    [SerializeField] private GameObject claimButton = null;
    [SerializeField] private GameObject progressBar = null;
    [SerializeField] private GameObject infoPanel = null;
    [SerializeField] private GameObject unlockButton = null;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Set egg progression levels image and text
        float value = (float)Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP) % (float)Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);
        // The remainder over the maximum, divided by the maximum, gives a fraction from 0 to 1.
        // For example, 250 experience with a maximum of 200 gives 50 / 200 = 0.25, and exactly 200
        // of 200 gives 0.
        value /= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);

        // Update the bar graphic and text maximum
        eggBarFill.value = value;
        // The label shows the raw totals, not the remainder, so text such as 250 / 200 can appear.
        eggBarText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP).ToString() + " / " + Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max).ToString();

        // Set true when at least one of the Common, Rare and Epic rarities still has a character
        // left.
        bool charactersRemain = false;

        // If any of the characters have locked levels, display the characters information panel, else remove it
        if (CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Common) ||
            CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Rare) ||
            CharacterArtLoader.GetRarityHasRemainingCharacter(Egg.Rarity.Epic))
        {
            charactersRemain = true;
        }

        infoPanel.SetActive(charactersRemain);

        // The claim button shows only when characters remain, a tank podium is empty and
        // experience has reached the maximum.
        if (charactersRemain && FishTank.instance.HasEmptyPodium() && Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP) >= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max))
        {
            SetNewEggStatus(true);
        }
        else
        {
            // When no claim is possible, the bar is forced full in two cases: no characters
            // remain, or experience is full but no podium is free. Without this, the modulus above
            // would draw 200 of 200 as an empty bar.
            if (!charactersRemain)
            {
                value = 1.0f;
                eggBarFill.value = value;
            }                
            else if (Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP) >= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max))
            {
                value = 1.0f;
                eggBarFill.value = value;
            }

            SetNewEggStatus(false);
        }
    }

    public void UnlockNewEgg()
    {
        FishTank.instance.AddNewEgg(UnlockEggLogic);
    }

    private void UnlockEggLogic()
    {
        // Reset egg xp
        Inventory.Currencies.Set(Inventory.CurrencyTypes.EggEXP, 0, false);

        unlockButton.SetActive(false);
        eggBarFill.value = 0;

        // The number of keys in the cost curve; the checks below evaluate the curve at
        // whole-number positions up to and past this count.
        int dataCount = SettingsContainer.Get.eggExpCostCurve.keys.Length;

        // Once the maximum reaches the curve value at position dataCount + 1, each unlock adds a
        // fixed increment instead of following the curve.
        if (Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max) >= SettingsContainer.Get.eggExpCostCurve.Evaluate(dataCount + 1))
        {
            Inventory.Currencies.Add(Inventory.CurrencyTypes.EggEXP_Max, SettingsContainer.Get.eggExpCostIncrement, true);
        }
        else
        {
            // The default is the curve value at position 0, and it stays so until the hatch
            // tutorial screen has been shown.
            int newMax = (int)SettingsContainer.Get.eggExpCostCurve.Evaluate(0);

            if (FTUEManager.instance.HasScreenAlreadyBeenShown("FTUE_HatchEgg_TapHatchButton"))
            {
                // Set new egg maximum
                for (int i = 0; i < dataCount; ++i)
                {
                    // The loop keeps the value one position past the highest position whose value
                    // the current maximum already meets. For example, with values 100, 200 and 400
                    // at positions 0, 1 and 2 and a maximum of 200, positions 0 and 1 match, so
                    // the new maximum is 400.
                    if (Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max) >= SettingsContainer.Get.eggExpCostCurve.Evaluate(i))
                    {
                        newMax = (int)SettingsContainer.Get.eggExpCostCurve.Evaluate(i + 1);
                    }
                }
            }

            // Should trigger egg ready to claim button
            Inventory.Currencies.Set(Inventory.CurrencyTypes.EggEXP_Max, newMax, true);
        }

        // Update the bar graphic and text maximum
        eggBarText.text = "0000 / " + Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);

        // Unset the progress marker
        SetNewEggStatus(false);

        // Play expolion sound
        AudioController.Play("UI_EggSpawn");
    }

    // lerps fill bar
    private IEnumerator lerpFillAmt( float start, float end)
    {
        // Moves the displayed amount from start to end over expDecayTime seconds and wraps the bar
        // by the current maximum each frame, as Init does. When the time is up, it shows the
        // unlock button only if the saved experience has reached the maximum.
        float timer = 0.0f;
        float current = start;
        float lastFillAmt = 2.0f;

        while (timer < expDecayTime)
        {
            timer += Time.deltaTime;

            current = Mathf.Lerp(start, end, timer / expDecayTime);

            float fillAmt = (current % Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max));
            fillAmt /= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);
            eggBarFill.value = fillAmt;
            
            // The interpolated value is rounded and padded to four digits, so 42.6 shows as 0043.
            eggBarText.text = current.ToString("0000") + " / " + Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max);

            lastFillAmt = fillAmt;

            yield return null;
        }

        // Check if the egg is full after removing the food from the fish to show the claiming button
        if (Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP) >= Inventory.Currencies.Get(Inventory.CurrencyTypes.EggEXP_Max))
        {
            unlockButton.SetActive(true);
        }
        else
        {
            unlockButton.SetActive(false);
        }
    }

    /// <summary>
    /// Exactly one of the two is visible: true shows the claim button and hides the progress bar.
    /// </summary>
    public void SetNewEggStatus(bool _ready)
    {
        progressBar.SetActive(!_ready);
        claimButton.SetActive(_ready);
    }

    public void TurnOffFishTank()
    {
        PanelManager.Instance.NavigateBack();
    }

    public void OpenHatchUI()
    {
        // Always opens the hatch screen with the tank's egg at index 0.
        HatchingUI.instance.Init(FishTank.instance.GetEgg(0));

        PanelManager.Instance.SwitchToScreen(PanelID.FishTank, PanelID.HatchScreen);
    }
}
