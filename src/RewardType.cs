/*
 * What an attendance day pays out: gold, god stones or an item.
 */
public enum RewardType
{
    Gold,
    GodStone,
    Item,
}
