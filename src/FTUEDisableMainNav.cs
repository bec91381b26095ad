/*
 * Lets a UI event enable or disable every main navigation button through UIMainNav.
 */
using UnityEngine;

public class FTUEDisableMainNav : MonoBehaviour
{
    public void SetMainNavEnabled(bool _interactable)
    {
        UIMainNav.Instance.SetAllButtonsInteractable(_interactable);
    }

    
}
