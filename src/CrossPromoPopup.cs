/*
 * Fills a promotion popup from a PopupData. The body and button strings are assigned and also
 * passed as keys to LocManager, and the sprite is set. The url goes to the first OpenAppstoreURL
 * among the children, which must exist or the call throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoPopup : MonoBehaviour
{
    public Text bodyText;
    public Text buttonText;
    public Image popupImage;

    public void InitPopup(PopupData _popupData)
    {
        bodyText.text = _popupData.bodyText;
        LocManager.Instance.SetText(bodyText, LocManager.Categories.Menu, _popupData.bodyText);
        buttonText.text = _popupData.buttonText;
        LocManager.Instance.SetText(buttonText, LocManager.Categories.Menu, _popupData.buttonText);
        popupImage.sprite = _popupData.popupSprite;

        GetComponentInChildren<OpenAppstoreURL>(true).AndroidBundleID = _popupData.url;
    }
}
