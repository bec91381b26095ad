/*
 * Lets a UI event show or queue the popup whose id is set in the inspector.
 */
using UnityEngine;

public class PopupWindowNotifier : MonoBehaviour
{
    public PopupWindowContainer.PopupIDs popupId;

    public void ShowPopup()
    {
        PopupWindowUI.instance.PopupOrQueue(popupId);
    }
}
