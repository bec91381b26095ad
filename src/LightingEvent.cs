/*
 * Enums naming lighting curve shapes and gradient sets for states such as low health.
 */
using UnityEngine;

public enum LightingCurves
{
    CurveConstant,
    CurveLinearUp,
    CurveSmoothUp,
    CurveLinearDown,
    CurveSmoothDown,
    CurveSmoothBellUp,
    CurveFlash,
}

public enum LightingGradients
{
    Normal,
    LowHealth,
    Hit,
    Heal,
    Death,
}
