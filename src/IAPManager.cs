/*
 * Buys and restores the store products through the billing service and grants what each gives:
 * PlayerPrefs flags for the lasting ones (NoAds; HasFPP and FPP_Purchased; MegaChestPurchased;
 * MegaTinPurchased) and, for new purchases only, the chest coins or an egg's character
 * ("egg_" + rarity name). A refused or failed purchase changes nothing and says so in a popup.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public static class IAPManager
{
    public const string NoAdsID = "no_ads";
    public const string FirstPurchasePackageID = "first_purchase_package";
    public const string MegaChestID = "mega_chest";
    public const string MegaTinID = "mega_tin";
    public const string EggIDPrefix = "egg_";

    public static void Purchase(string productID, Action<bool> onComplete = null)
    {
        Billing.Purchase(productID, (id, paid) =>
        {
            if (paid)
            {
                Grant(id, true);
                AudioController.Play("UI_Purchase");
            }
            else
            {
                Debug.Log("Purchase of " + id + " was not completed");
                if (PopupWindowUI.instance != null)
                {
                    PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Purchase Failed", null, "The purchase could not be completed", "Okay!", PopupWindowContainer.PopupIDs.SingleOption));
                }
            }

            if (onComplete != null) onComplete(paid);
        });
    }

    public static void RestoreTransactions()
    {
        Billing.Restore((id, paid) =>
        {
            if (paid) Grant(id, false);
        });
    }

    static void Grant(string productID, bool newPurchase)
    {
        switch (productID)
        {
            case NoAdsID:
                PlayerPrefs.SetInt("NoAds", 1);
                break;
            case FirstPurchasePackageID:
                PlayerPrefs.SetInt("HasFPP", 1);
                PlayerPrefs.SetInt("FPP_Purchased", 1);
                if (FirstPurchasePackage.instance != null) FirstPurchasePackage.instance.RefreshButtonState();
                break;
            case MegaChestID:
                PlayerPrefs.SetInt("MegaChestPurchased", 1);
                if (newPurchase) Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, SettingsContainer.Get.coinRewardFromBuyingChestIAP, false);
                if (FishTank.instance != null) FishTank.instance.GetCurrentTankStage().treasureChest.RefreshArt();
                break;
            case MegaTinID:
                PlayerPrefs.SetInt("MegaTinPurchased", 1);
                if (FishTank.instance != null) FishTank.instance.UpdateMaxFishFood();
                break;
            default:
                if (newPurchase && productID.StartsWith(EggIDPrefix)) GrantEgg(productID.Substring(EggIDPrefix.Length));
                else Debug.LogWarning("Unknown product " + productID);
                break;
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Unlocks a random locked character of the bought egg's rarity and shows it.
    /// </summary>
    static void GrantEgg(string rarityName)
    {
        Egg.Rarity rarity;
        if (!Enum.TryParse(rarityName, true, out rarity))
        {
            Debug.LogWarning("Unknown egg rarity " + rarityName);
            return;
        }

        Egg.Rarity realRarity;
        string characterUnlocked = CharacterArtLoader.GetRandomCharacterToUnlock(rarity, out realRarity);
        if (string.IsNullOrEmpty(characterUnlocked)) return;

        CharacterSelect.AddUnlockedCharacter(characterUnlocked, realRarity);
        if (CharacterUnlock.instance != null)
        {
            CharacterUnlock.instance.PopulateUnlockedCharacter(characterUnlocked);
            PanelManager.Instance.DisableScreen(PanelID.MainNav);
            PanelManager.Instance.SwitchToScreen(PanelID.Shop, PanelID.UnlockFish);
            AudioController.Play("UI_EggHatch");
        }
    }
}
