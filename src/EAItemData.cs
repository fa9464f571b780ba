/*
 * Parses one item row into its type, icon name, value and combination settings. A unit type is
 * kept only for Gem items.
 */
using UnityEngine;

public class EAItemData : LZEntity
{
    public enum ItemType
    {
        Gem,
        EnhancedStone,
        CostumeHead,
        None,
    }
    public ItemType itemType
    {
        get
        {
            return m_itemType;
        }
    }
    ItemType m_itemType = ItemType.None;

    public EAAnimalData.UnitType unitType;
    public float value { get; protected set; }
    public string IconFileName;

    public int CombinationProductID { get; protected set; }
    public int CombinationMaterialValue { get; protected set; }

    public EAItemData(JSONObject data = null) : base(null)
    {
        Init(data);
    }

    public override void Init(JSONObject data)
    {
        base.Init(data);

        setDatas(data);
    }

    public override void Update(JSONObject data)
    {
        base.Update(data);

        setDatas(data);
    }

    void setDatas(JSONObject data)
    {
        m_itemType = Util.Parse<ItemType>(data.GetString("ItemType"));
        IconFileName = data.GetString("IconFileName");
        // Value falls back to 0 through the second argument.
        value = data.GetFloat("Value", 0);
        // Only Gem rows read UnitType; every other item type is set to None, so a UnitType column
        // on a non-gem row is ignored. EAItemTable.GetItemID matches on both Gem and unit type.
        if(ItemType.Gem == m_itemType)
        {
            unitType = Util.Parse<EAAnimalData.UnitType>(data.GetString("UnitType"));
        }
        else
        {
            unitType = EAAnimalData.UnitType.None;
        }

        CombinationProductID = data.GetInt("CombinationProductID");
        CombinationMaterialValue = data.GetInt("CombinationMaterialValue");
    }
}
