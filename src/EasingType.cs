/*
 * The curve Easing.EaseInOut follows.
 */
public enum EasingType
{
    Cubic,
}
