/*
 * Purchase button for an egg of a set rarity. It forwards to the base IAP purchase only while that
 * rarity still has a character left to own; otherwise it shows a failure popup and plays the fail
 * sound.
 */
using UnityEngine;

public class EggIAPPurchaseButton : IAPPurchaseButton
{
    [SerializeField]
    private Egg.Rarity rarity;

    public override void PurchaseIAP()
    {
        if(CharacterArtLoader.GetRarityHasRemainingCharacter(rarity))
        {
            base.PurchaseIAP();
        }
        else
        {
            PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo("Failed", null, "You already own all of the characters of this rarity", "Okay!", PopupWindowContainer.PopupIDs.SingleOption, null, null));
            AudioController.Play("UI_Fail");
        }
    }
}
