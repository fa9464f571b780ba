/*
 * Card-game reward setting for one reward type: how many cards of it to deal and the weighted value
 * ranges an amount is drawn from.
 */
using System;

[Serializable]
public class RewardRatio
{
    public LZCardData.RewardType type;
    public int count;
    public RewardValueRange[] valueRanges;
}
