/*
 * The hatch screen for one egg. Init shows the egg of its rarity and, every frame, the time left
 * until it can hatch; the hatch button works once that time has come (by the device clock). A
 * rewarded ad takes minutesRemovedForWatchingAd minutes off the wait. Hatching unlocks a random
 * locked fish of the egg's rarity (or of the rarity with most left when that one is used up),
 * takes the egg out of the tank and shows the fish on the unlock screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HatchingUI : MonoBehaviour
{
    public static HatchingUI instance = null;

    [SerializeField] private Text timerText;
    [SerializeField] private Button hatchButton;
    [SerializeField] private Button speedUpAdButton;
    [SerializeField] private GameObject[] rarityEggs;

    private Egg currentEgg;

    private void Awake()
    {
        instance = this;
    }

    public void Init(Egg egg)
    {
        currentEgg = egg;
        for (int i = 0; i < rarityEggs.Length; i++)
        {
            rarityEggs[i].SetActive(egg != null && (int)egg.eggRarity == i);
        }
        Refresh();
    }

    /// <summary>
    /// True when any egg in the tank has reached its unlock time.
    /// </summary>
    public bool IsEggReadyToHatch()
    {
        int count = FishTank.instance.GetEggCount();
        for (int i = 0; i < count; i++)
        {
            if (IsReady(FishTank.instance.GetEgg(i)))
                return true;
        }
        return false;
    }

    private static bool IsReady(Egg egg)
    {
        return egg != null && egg.unlockTime <= TimeValidator.Instance.GetRealTime();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        bool ready = IsReady(currentEgg);
        hatchButton.interactable = ready;
        speedUpAdButton.gameObject.SetActive(currentEgg != null && !ready);

        TimeSpan left = TimeSpan.Zero;
        if (currentEgg != null && !ready)
            left = currentEgg.unlockTime - TimeValidator.Instance.GetRealTime();
        timerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }

    public void Hatch()
    {
        if (!IsReady(currentEgg))
            return;

        Egg egg = currentEgg;
        Egg.Rarity realRarity;
        string unlocked = CharacterArtLoader.GetRandomCharacterToUnlock(egg.eggRarity, out realRarity);
        currentEgg = null;
        FishTank.instance.RemoveEgg(egg);

        if (string.IsNullOrEmpty(unlocked))
        {
            PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Failed", null, "You already own all of the characters", "Okay!", PopupWindowContainer.PopupIDs.SingleOption, null, null));
            Close();
            return;
        }

        CharacterUnlock.instance.PopulateUnlockedCharacter(unlocked);
        PanelManager.Instance.DisableScreen(PanelID.MainNav);
        PanelManager.Instance.SwitchToScreen(PanelID.HatchScreen, PanelID.UnlockFish);
        CharacterSelect.AddUnlockedCharacter(unlocked, realRarity);
        Leaderboards.instance.PostAchievement(Achievement.HatchEgg);
        AudioController.Play("UI_EggHatch");
    }

    public void SpeedUpWithAd()
    {
        Egg egg = currentEgg;
        if (egg == null || IsReady(egg))
            return;

        AdManager.ShowVideoAd(() =>
        {
            egg.unlockTime = egg.unlockTime.AddMinutes(-SettingsContainer.Get.minutesRemovedForWatchingAd);
            FishTank.instance.SaveTank();
        }, null, null);
    }

    public void Close()
    {
        PanelManager.Instance.NavigateBack();
        PanelManager.Instance.EnableScreen(PanelID.MainNav);
    }
}
