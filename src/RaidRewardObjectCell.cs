/*
 * Shows one raid reward from a RaidRewardData according to its type. Gold and GodStone share a
 * wealth object with a rolling value and a type icon. Item shows its table icon and a rolling
 * count, and FruitItem hands off to a fusion cell. The visibility toggles run for every type
 * before the type-specific content is filled.
 */
using UnityEngine;

public class RaidRewardObjectCell : MonoBehaviour
{
    Transform m_cacheTransform;
    /// <summary>
    /// The transform and GameObject are each fetched on first use and reused after that.
    /// </summary>
    public new Transform cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
                m_cacheTransform = transform;
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }

    GameObject m_cacheGameObject = null;
    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
                m_cacheGameObject = gameObject;
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    public GameObject m_wealthObject;
    public GameObject m_goldIconObject;
    public GameObject m_godStoneIconObject;
    public GameObject m_itemObject;
    public EAFruitItemFusionCell m_fruitItemCell;
    public dhLabelRolling m_valueLabelRolling;
    public dhLabelRolling m_itemValueLabelRolling;
    public UISprite m_itemSprite;

    public void Show(RaidRewardData data)
    {
        cacheGameObject.SetActive(true);

        // Gold and GodStone share the wealth container; the icon objects below choose which icon
        // it shows.
        if (m_wealthObject)
            m_wealthObject.SetActive(data.raidRewardType == RaidRewardData.RaidRewardType.Gold || data.raidRewardType == RaidRewardData.RaidRewardType.GodStone);

        if (m_goldIconObject)
            m_goldIconObject.SetActive(data.raidRewardType == RaidRewardData.RaidRewardType.Gold);

        if (m_godStoneIconObject)
            m_godStoneIconObject.SetActive(data.raidRewardType == RaidRewardData.RaidRewardType.GodStone);

        if (m_itemObject)
            m_itemObject.SetActive(data.raidRewardType == RaidRewardData.RaidRewardType.Item);


        // FruitItem turns off the wealth and item objects, and the fruit cell itself is not
        // toggled here.
        if (data.raidRewardType == RaidRewardData.RaidRewardType.FruitItem)
        {
            if (m_fruitItemCell)
            {
                m_fruitItemCell.Show(null, data.fruitItem);
            }
        }
        else if (data.raidRewardType == RaidRewardData.RaidRewardType.Gold || data.raidRewardType == RaidRewardData.RaidRewardType.GodStone)
        {
            if (m_valueLabelRolling)
                m_valueLabelRolling.MoveToTime(0, data.value);
        }
        else if (data.raidRewardType == RaidRewardData.RaidRewardType.Item)
        {
            if (m_itemSprite)
                m_itemSprite.spriteName = EAItemTable.GetData(data.itemID).IconFileName;

            if (m_itemValueLabelRolling)
                m_itemValueLabelRolling.MoveToTime(0, data.value);
        }
    }
}
