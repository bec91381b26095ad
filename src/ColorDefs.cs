/*
 * Named colours (standard web colour values) used by gizmos and debug lines.
 */
using UnityEngine;

public static class ColorDefs
{
    public static readonly Color ForestGreen = new Color32(34, 139, 34, 255);
    public static readonly Color DarkGoldenrod = new Color32(184, 134, 11, 255);
    public static readonly Color Burlywood = new Color32(222, 184, 135, 255);
    public static readonly Color AliceBlue = new Color32(240, 248, 255, 255);
    public static readonly Color LimeGreen = new Color32(50, 205, 50, 255);
    public static readonly Color LawnGreen = new Color32(124, 252, 0, 255);
}
