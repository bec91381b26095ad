/*
 * Shop button handler that spends coins on an egg of a set rarity and unlocks a random locked
 * character from that rarity's pool. On success it opens the unlock screen; on failure it shows a
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class EggPurchase : MonoBehaviour
{

    [SerializeField]
    Egg.Rarity rarityToUnlock;

    [SerializeField]
    Text costText;

    [SerializeField]
    int coinCost = 100;

    void Awake()
    {
        costText.text = coinCost.ToString();
    }

    public void Purchase()
    {
        if (Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, coinCost, false))
        {
            Egg.Rarity realRarity = rarityToUnlock;
            // The loader may fall back to another rarity's pool; realRarity then differs from the
            // request, and that result is treated as a failure here.
            string characterUnlocked = CharacterArtLoader.GetRandomCharacterToUnlock(rarityToUnlock, out realRarity);
            if (rarityToUnlock!= realRarity)
            {
                PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Failed", null, "You already own all of the characters of this rarity", "Okay!", PopupWindowContainer.PopupIDs.SingleOption, null, null));
                AudioController.Play("UI_Fail");
            }
            else if (!string.IsNullOrEmpty(characterUnlocked))
            {
                CharacterUnlock.instance.PopulateUnlockedCharacter(characterUnlocked);
                PanelManager.Instance.DisableScreen(PanelID.MainNav);
                PanelManager.Instance.SwitchToScreen(PanelID.Shop, PanelID.UnlockFish);
                // Registers the unlock under the requested rarity, which equals realRarity on this
                // path.
                CharacterSelect.AddUnlockedCharacter(characterUnlocked, rarityToUnlock);
                AudioController.Play("UI_Purchase");
                AudioController.Play("UI_EggHatch");
            }
            else
            {
                // Reached when the lookup returns null or an empty name without changing the
                // rarity.
                PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Unkown error.", null, "An unknown error occured", "Okay!", PopupWindowContainer.PopupIDs.SingleOption, null, null));
                AudioController.Play("UI_Fail");
            }
        }
    }
}
