/*
 * Back-button handler that asks PanelManager to navigate back.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    public void BackButton()
    {
        PanelManager.Instance.NavigateBack();
    }
}
