/*
 * Holds the dungeon rewards for a reward popup together with an isAutoRetry flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class EACommonRewardPopupData : PopupData
{
    public List<DungeonReward> rewards;
    public bool isAutoRetry;

    public EACommonRewardPopupData(List<DungeonReward> list, bool isAutoRetry)
    {
        rewards = list;
        this.isAutoRetry = isAutoRetry;
    }
}
