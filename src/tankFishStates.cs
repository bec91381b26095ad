/*
 * Tank fish states; UpgradeUI returns the previous fish to Swimming when a new one is selected.
 */
using UnityEngine;

public enum tankFishStates
{
    Swimming,
    Selected,
    Resting,
}
