/*
 * Ease-in-out curves over 0..1 (popups scale their box in and out with the cubic one).
 */
public static class Easing
{
    public static float EaseInOut(float t, EasingType type)
    {
        return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
    }
}
