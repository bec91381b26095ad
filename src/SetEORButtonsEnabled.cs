/*
 * Forwards an enable flag to EOR_UI's buttons for the FTUE.
 */
using UnityEngine;

public class SetEORButtonsEnabled : MonoBehaviour
{
  public void SetEnabled(bool Enabled)
  {
    EOR_UI.instance.SetButtonsEnabledForFTUE(Enabled);
  }
}
