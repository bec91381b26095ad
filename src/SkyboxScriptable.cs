/*
 * Gradient skybox values: top and bottom colours, their falloff exponents and an overall intensity.
 */
using UnityEngine;

public class SkyboxScriptable : ScriptableObject
{
    public Color topCol = Color.white;
    public Color bottomCol = Color.black;
    public float topExponent = 1f;
    public float bottomExponent = 1f;
    public float intensityAmplifier = 1f;
}
