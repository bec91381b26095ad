/*
 * Opens a quit confirmation in the AdCrab popup layout when Escape (the Android back key) is
 * pressed or OpenPopup is called, and quits the application if it is confirmed.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class QuitGame : MonoBehaviour
{
    float downTime = 0;
    /// <summary>
    /// Blocks duplicate popups while one is open; only the second callback, which does not quit,
    /// clears it again.
    /// </summary>
    bool popupOpen = false;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OpenPopup();
        }
    }
    static Action th;

    public void OpenPopup()
    {
        if (popupOpen)
            return;

        popupOpen = true;

        string message = "Would you like to quit?";

        PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo(null, null, message, "Quit", PopupWindowContainer.PopupIDs.AdCrab, () => { Application.Quit(); }, () => { popupOpen = false; Debug.Log("Did not quit"); });
        PopupWindowUI.instance.PopupOrQueue(info);
    }
}
