/*
 * Nav bar button that switches the scroller to its target panel, or starts the game through
 * MainMenu if that panel is already showing.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIMainNavButton : MonoBehaviour
{
    public Button button;
    public PanelID targetPanelID;

    public void SetCurrentPanel()
    {
        if (ScreenScroller.Instance.GetCurrentPanel() == targetPanelID)
        {
            FindObjectOfType<MainMenu>().StartGame();
        }
        else
        {
            FishTankUI.instance.CancelPreview();
            ScreenScroller.Instance.SetCurrentPanel(targetPanelID);
        }
    }
}
