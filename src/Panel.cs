/*
 * Marks the root of one screen. PanelManager turns screens on and off by their id.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    public PanelID id;

    public bool IsVisible()
    {
        return gameObject.activeInHierarchy;
    }
}
