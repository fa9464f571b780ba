/*
 * A weighted range of card-game reward amounts: ratio is its weight, minValue..maxValue (inclusive)
 * the amounts it can give.
 */
using System;

[Serializable]
public struct RewardValueRange
{
    public int ratio;
    public int minValue;
    public int maxValue;
}
