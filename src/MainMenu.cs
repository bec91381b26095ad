/*
 * The main menu's play action: starts a new round, hides the menu screens and the tank, shows the
 * game HUD and runs the round's intro.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public void StartGame()
    {
        GameController.ResetGame();
        ScreenScroller.Instance.scrollEnabled = false;
        ScreenScroller.Instance.DisableAllScreens();
        PanelManager.Instance.EnableOnlyScreen(PanelID.Game);
        FishTank.instance.Toggle(false);
        IntroSequence.instance.Init();
        AudioController.Play("Music_End");
        AudioController.Play("Music_Crash");
    }
}
