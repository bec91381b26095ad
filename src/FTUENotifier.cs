/*
 * Forwards UI events such as button or animation callbacks to FTUEManager, PanelManager and the
 * other singletons for scripted FTUE steps.
 */
using UnityEngine;

public class FTUENotifier : MonoBehaviour
{
    public void FuncToComplete()
    {
        FTUEManager.instance.CompleteFTUEScreenIfNecessary();
    }

    /// <summary>
    /// SetAllComplete runs first, so CompleteFTUEScreenIfNecessary then returns early once
    /// IsFTUECompleted reads true.
    /// </summary>
    public void SkipAll()
    {
        PanelManager.Instance.DisableScreen(PanelID.FTUE);
        FTUEManager.instance.SetAllComplete();
        FTUEManager.instance.CompleteFTUEScreenIfNecessary();
    }

    public void ShowFTUEScreenIfNecessary(string name)
    {
        FTUEManager.instance.ShowScreenIfNecessary(name);
    }

    /// <summary>
    /// Same panel and camera steps as EOR_UI.ReturnToHatch, but without its input check, coroutine
    /// stop, state change or sound.
    /// </summary>
    public void TransitionToHatchScreen()
    {
        PanelManager.Instance.DisableScreen(PanelID.EOR);
        FishTank.instance.Toggle(true);
        FishTank.instance.SetFishtankCamera(CameraPositions.Eggs);
        PanelManager.Instance.EnableScreen(PanelID.MainNav);
        ScreenScroller.Instance.SetCurrentPanel(PanelID.Egg);
        ScreenScroller.Instance.scrollEnabled = true;
    }

    /// <summary>
    /// Starts a round from the FTUE: it resets the game, shows only the Game panel with scrolling
    /// off and the fish tank hidden, and plays the intro sequence and music cues.
    /// </summary>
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
