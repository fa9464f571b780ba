/*
 * Keeps all gift box rows in a static list. On demand it also fills a second static list with only
 * the rows whose gift type is Random.
 */
using System.Collections.Generic;
using Lorneren;

public class EAGiftBoxTable : DataTable
{
    const string tableName = "EAGiftBox";

    private static List<EAGiftBoxData> s_datas = new List<EAGiftBoxData>();
    public static List<EAGiftBoxData> Datas
    {
        get
        {
            return s_datas;
        }
    }

    /// <summary>
    /// Cache filled by GetRandomData; InsertData does not refresh it.
    /// </summary>
    private static List<EAGiftBoxData> s_randomDatas = new List<EAGiftBoxData>();
    public static List<EAGiftBoxData> RandomDatas
    {
        get
        {
            return s_randomDatas;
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
                EAGiftBoxData data = new EAGiftBoxData(datas[i]);

                if (!Datas.Contains(data))
                    Datas.Add(data);
            }
        }
    }

    public static EAGiftBoxData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; ++i)
        {
            if (Datas[i].id == id)
                return Datas[i];
        }
        return null;
    }

    public static List<EAGiftBoxData> GetRandomData()
    {
        // Filtering happens only while the cache is empty, so the first call that finds Random
        // rows fixes its content. If no row is Random, each call scans Datas again and still
        // returns an empty list.
        if(0 >= s_randomDatas.Count)
        {
            for (int i = 0; i < Datas.Count; ++i)
            {
                if (Datas[i].giftType == EAGiftBoxData.GiftType.Random)
                    s_randomDatas.Add(Datas[i]);
            }
        }
        // The shared cache itself is returned, so a caller that adds or removes entries changes
        // what later calls see.
        return s_randomDatas;
    }
}
