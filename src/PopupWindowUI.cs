/*
 * Presents popups for PopupMessageBase. ShowContainer switches on only the child container that
 * matches an id, and Show, Hide and IsShowing act on the Popups screen through PanelManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupWindowUI : PopupMessageBase
{
    public static PopupWindowUI instance;

    /// <summary>
    /// Filled on the first ShowContainer call with all child containers, inactive ones included;
    /// containers added later are not picked up.
    /// </summary>
    PopupWindowContainer[] popups;

    private void Awake()
    {
        instance = this;
    }

    protected override PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId)
    {
        PopupWindowContainer shownContainer = null;

        if (popups == null)
            popups = GetComponentsInChildren<PopupWindowContainer>(true);

        // Every container is visited, so all non-matching ones are turned off. An id with no
        // container, such as None, hides them all and returns null; if several share an id, all
        // are shown and the last is returned.
        for (int i = 0; i < popups.Length; ++i)
        {
            PopupWindowContainer popup = popups[i];
            if (popup.popupId == _popupId)
            {
                popup.gameObject.SetActive(true);
                shownContainer = popup;
            }
            else
            {
                popup.gameObject.SetActive(false);
            }
        }

        return shownContainer;
    }

    protected override void Show()
    {
        PanelManager.Instance.EnableScreen(PanelID.Popups);
    }

    protected override void Hide()
    {
        PanelManager.Instance.DisableScreen(PanelID.Popups);
    }

    protected override bool IsShowing()
    {
        return PanelManager.Instance.IsScreenEnabled(PanelID.Popups);
    }
}
