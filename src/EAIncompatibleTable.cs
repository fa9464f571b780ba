/*
 * Stores incompatibility rows in a static list filled through InsertData, and finds a row either
 * by id or by its unit type.
 */
using System.Collections.Generic;
using Lorneren;

public class EAIncompatibleTable : DataTable
{
    const string tableName = "EAIncompatible";

    private static List<EAIncompatibleData> s_datas = new List<EAIncompatibleData>();
    public static List<EAIncompatibleData> Datas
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
                EAIncompatibleData data = new EAIncompatibleData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    /// <summary>
    /// Id lookup by linear scan; returns null when the id is absent.
    /// </summary>
    public static EAIncompatibleData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }
    /// <summary>
    /// Returns the first row whose unitType matches, so if two rows share a type the later one is
    /// never returned. Returns null when none matches.
    /// </summary>
    public static EAIncompatibleData GetData(EAAnimalData.UnitType unitType)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].unitType == unitType)
                return Datas[i];
        }
        return null;
    }
}
