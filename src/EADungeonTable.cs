/*
 * Keeps all dungeon rows in one static list that InsertData fills after loadDatas asks the base
 * loader for the table, and finds a row by id with a linear scan.
 */
using System.Collections.Generic;
using Lorneren;

public class EADungeonTable : DataTable
{
    const string tableName = "EADungeon";

    private static List<EADungeonData> s_datas = new List<EADungeonData>();
    public static List<EADungeonData> Datas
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
                EADungeonData data = new EADungeonData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    /// <summary>
    /// Returns the first row with a matching id, or null when none matches or nothing is loaded.
    /// </summary>
    public static EADungeonData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }
}
