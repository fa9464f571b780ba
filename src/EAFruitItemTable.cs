/*
 * Holds all fruit item rows in a static list and keeps the sum of their drop rates. It offers
 * lookup by id and a uniform random pick.
 */
using System.Collections.Generic;
using Lorneren;
using UnityEngine;

public class EAFruitItemTable : DataTable
{
    const string tableName = "EAFruitItems";

    private static List<EAFruitItemData> s_datas = new List<EAFruitItemData>();
    public static List<EAFruitItemData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    /// <summary>
    /// Reset and summed again on every non-null InsertData call. Each incoming row's DropRate is
    /// added before the duplicate check, so skipped rows still count.
    /// </summary>
    public static float totalDropRate = 0;

    public void loadDatas()
    {
        LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            totalDropRate = 0;
            for (int i = 0; i < datas.Count; ++i)
            {
                EAFruitItemData data = new EAFruitItemData(datas[i]);
                totalDropRate += data.DropRate;

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    public static EAFruitItemData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }

    public static EAFruitItemData RandomFruitItemData()
    {
        // Every row is equally likely, and DropRate plays no part here. The upper bound is
        // exclusive, and an empty list makes the index-0 lookup throw.
        return Datas[Random.Range(0, Datas.Count)];
    }
}
