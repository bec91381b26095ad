/*
 * Force kinds: attract, repel or directional, each either constant or tapering.
 */
using UnityEngine;


public enum ForceType
{
    AttractConstant,
    RepelConstant,
    AttractTapering,
    RepelTapering,
    DirectionalConstant,
    DirectionalTapering,
}
