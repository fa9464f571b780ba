/*
 * Holds one floor's reward: the floor, an animal id, gold, and an item id with its amount, all set
 * once at construction.
 */
using UnityEngine;

public class EARewardsData : ListDataBase
{
    public int Floor { get; protected set; }
    public int AnimalID { get; protected set; }
    public int Gold { get; protected set; }
    public int ItemID { get; protected set; }
    public int ItemValue { get; protected set; }
    
    public EARewardsData(int floor, int animalID, int gold, int itemID, int itemValue)
    {
        Floor = floor;
        AnimalID = animalID;
        Gold = gold;
        ItemID = itemID;
        ItemValue = itemValue;
    }
}
