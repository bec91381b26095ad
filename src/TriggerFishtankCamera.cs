using UnityEngine;

public class TriggerFishtankCamera : MonoBehaviour
{
    public CameraPositions cameraPosition;

    /// <summary>
    /// Triggers the camera position. Use as a direct callable for buttons/animations.
    /// </summary>
    public void TriggerCameraPosition()
    {
        FishTank.instance.SetFishtankCamera(cameraPosition);
    }

    /// <summary>
    /// Triggers the FTUE egg hatch sequence. 
    /// </summary>
    public void ShowFTUEEgg()
    {
        Egg e = FishTank.instance.GetEgg(0);

        HatchingUI.instance.Init(e);
    }

    public void EnableTank()
    {
        FishTank.instance.Toggle(true);
    }
}
