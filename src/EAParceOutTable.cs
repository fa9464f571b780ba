/*
 * Stores EAParceOutData rows in a static list filled by InsertData, and finds one by id or by
 * animal grade.
 */
using System.Collections.Generic;
using Lorneren;

public class EAParceOutTable : DataTable
{
    const string tableName = "EAParceOut";

    private static List<EAParceOutData> s_datas = new List<EAParceOutData>();
    public static List<EAParceOutData> Datas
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
                EAParceOutData data = new EAParceOutData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    /// <summary>
    /// Linear id scan; returns null when the id is absent.
    /// </summary>
    public static EAParceOutData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the first row whose AnimalGrade equals grade, or null. No capping is applied here,
    /// unlike GetRandomAnimal, so a grade without a row gives null.
    /// </summary>
    public static EAParceOutData GetDataWithGrade(int grade)
    {
        for(int i=0; i< Datas.Count; ++i)
        {
            if(Datas[i].AnimalGrade == grade)
            {
                return Datas[i];
            }
        }
        return null;
    }
}
