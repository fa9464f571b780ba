/*
 * Holds one raid reward: its type, the FruitItem passed in, an amount, and an item id that
 * defaults to 0. Amount and id can only be set from inside the class or its subclasses.
 */
using UnityEngine;

public class RaidRewardData : Nullable
{
	public int itemID			{ get; protected set; }
	public int value			{ get; protected set; }

	public enum RaidRewardType
	{
		Gold,
		GodStone,
		FruitItem,
		Item,
		None,
	}

	public RaidRewardType raidRewardType = RaidRewardType.None;

	public FruitItem fruitItem;

	public RaidRewardData(RaidRewardType type, FruitItem fruitItem, int value, int itemID = 0)
	{
		this.raidRewardType = type;
		this.fruitItem = fruitItem;
		this.value = value;
		this.itemID = itemID;
	}
}
