/*
 * Holds one card's reward type, amount and item id; the amount is stored through SGuard's
 * CSecureVar and read back with Get.
 */
using UnityEngine;
using SGuard;

public class LZCardData
{
    /// <summary>
    /// LZCardGame deals types in this declared order, skipping fail and OutOfRange, so the order
    /// decides which types draw on the pair budget first.
    /// </summary>
    public enum RewardType
    {
        gold,
        enchantStone,
        gem,
        godstone,
        fail,
        OutOfRange,
    };

    SGuard.CSecureVar<int> se_value = new SGuard.CSecureVar<int>();
    public LZCardData(RewardType reward = RewardType.gold, int value = 0, int id = 0)
    {
        this.reward = reward;
        this.value = value;
        this.ID = id;
    }

    public RewardType reward { get; private set; }
    public int value
    {
        get
        {
            return se_value.Get();
        }

        private set
        {
            se_value.Set(value);
        }
    }
    public int ID { get; protected set; } = 0;
}
