/*
 * Whether the tank camera moves freely or is locked in place.
 */
using UnityEngine;

public enum fishTankCamStates
{
    FreeMovement,
    Locked
}
