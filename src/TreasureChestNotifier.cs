/*
 * Each frame, writes the collectable coin count into a text field, capped like the chest and
 * including the FTUE extra coins while TreasureChest has that flag set. Collect and CollectDouble
 * forward to the current tank stage's chest. The double path runs through a video ad: its first
 * callback collects doubled, and the other two queue the collect popup again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureChestNotifier : MonoBehaviour
{
    [SerializeField] private Text coinCountText;
    private void Update()
    {
        bool MegaChestPurchased = PlayerPrefs.GetInt("MegaChestPurchased", 0) == 1;

        // This repeats the cap calculation in TreasureChest.RefreshArt, so the two must be changed
        // together.
        int maxCoins = 0;

        if(FishTank.instance.GetTankLevel() >= 1)
        {
            maxCoins = SettingsContainer.Get.maxCoinsAfterUpgrade;
        }
        else
        {
            maxCoins = SettingsContainer.Get.maxCoinsBeforeUpgrade;
        }

        if (MegaChestPurchased)
        {
            maxCoins += SettingsContainer.Get.maxCoinsBonusFromIAP;
        }


        int availableCoins = FishTank.instance.GetAvailableCoins() + (TreasureChest.instance.getFTUEExtraCoins ? FishTank.instance.preFTUECoins : 0);

        // The shown count is capped but never doubled; with maxCoins 100 and 130 available, it
        // shows "x100".
        coinCountText.text = "x" + Mathf.Min(availableCoins, maxCoins);
    }

    public void Collect()
    {
        FishTank.instance.GetCurrentTankStage().treasureChest.Collect();
    }

    public void CollectDouble()
    {
        Debug.Log("Collect double");
        AdManager.ShowVideoAd(
            () =>
            {
                FishTank.instance.GetCurrentTankStage().treasureChest.Collect(true);
            },
            () =>
            {
                PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.DoubleChestCoins);
            },() =>
            {
                PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.DoubleChestCoins);
            }
        );
    }
}
