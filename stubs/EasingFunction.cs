// Stands for the EasingFunction script library: the exponential ease-in curve.
using System;

public static class EasingFunction
{
    public static float EaseInExpo(float start, float end, float value) => (end - start) * MathF.Pow(2f, 10f * (value - 1f)) + start;
}
