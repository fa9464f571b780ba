/*
 * Ease-out curve used by the splash logo, card flips and damage numbers: fast start, gentle stop.
 */
using System;

public static class Ease
{
    public static float sineOut(float t)
    {
        return MathF.Sin(t * MathF.PI * 0.5f);
    }
}
