/*
 * Loads enchant probability rows into one static list shared by every instance, and finds a row by
 * id. InsertData fills the list once the base loader reads the table.
 */
using System.Collections.Generic;
using Lorneren;

public class EAEnchantProbabilityTable : DataTable
{
    const string tableName = "EnchantProbability";

    private static List<EAEnchantProbabilityData> s_datas = new List<EAEnchantProbabilityData>();
    public static List<EAEnchantProbabilityData> Datas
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

    /// <summary>
    /// Null input is ignored. Otherwise each row is parsed and appended unless Contains finds an
    /// equal one.
    /// </summary>
    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; ++i)
            {
                EAEnchantProbabilityData data = new EAEnchantProbabilityData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first row whose id matches, or null.
    /// </summary>
    public static EAEnchantProbabilityData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }
}
