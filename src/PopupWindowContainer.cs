/*
 * Holds one popup layout: its PopupIDs value and inspector references to the cancel button, title,
 * message, image and confirm label, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupWindowContainer : MonoBehaviour
{
    /// <summary>
    /// Unity stores enum fields as integers, so inserting or reordering entries changes which popup
    /// existing inspector settings point to.
    /// </summary>
    public enum PopupIDs
    {
        None = -1,
        Default = 0,
        LargeMessage,
        LargeMessageWithImage,
        SmallMessage,
        SmallMessageWithImage,
        SingleOption,
        RateUsEnjoy,
        RateUsPrompt,
        DoubleChestCoins,
        FirstPurchasePackage,
        WaitingIcon,
        FTUE,
        AdCrab,
        SpookyUpdate1,
        SpookyUpdate2,
        CrossPromo
    }

    [Header("Main")]
    public PopupIDs popupId;
    public GameObject cancelButton;

    [Header("Title")]
    public Text titleText;

    [Header("Message + (optional) Image")]
    public Text messageText;
    public Image largeImage;

    [Header("Buttons")]
    public Text confirmButtonText;
}
