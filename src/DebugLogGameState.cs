/*
 * Logs game and player states, and whether EOR_UI's object and the joystick's parent object are
 * active.
 */
using UnityEngine;

public class DebugLogGameState : MonoBehaviour
{
    public void LogGameState()
    {
        Debug.Log("Current state: " + GameController.currentState);
        Debug.Log("Player state: " + Player.instance.currentState);
        Debug.Log("EOR UI: " + EOR_UI.instance.gameObject.activeSelf);
        Debug.Log("Game UI: " + JoyStick.instance.transform.parent.gameObject.active);
    }
}
