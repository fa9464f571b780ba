/*
 * Keeps all item rows in a static list. It looks one up by id, or finds the gem item tied to a
 * unit type.
 */
using System.Collections.Generic;
using Lorneren;

public class EAItemTable : DataTable
{
    const string tableName = "EAItems";

    private static List<EAItemData> s_datas = new List<EAItemData>();
    public static List<EAItemData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    public void loadDatas()
    {
        LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; ++i)
            {
                EAItemData data = new EAItemData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    public static EAItemData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the id of the first Gem row whose unitType equals type, or -1 when none does.
    /// Non-gem rows are skipped even though their unitType is None.
    /// </summary>
    public static int GetItemID(EAAnimalData.UnitType type)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (EAItemData.ItemType.Gem == Datas[i].itemType && Datas[i].unitType == type)
                return Datas[i].id;
        }
        return -1;
    }
}
