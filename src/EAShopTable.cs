/*
 * Turns each shop JSON row into an EAShopData holding a reward type, reward id and amount lists,
 * and in-app product ids. All rows go into one static list shared by every EAShopTable. InsertData
 * adds rows not already in the list. The GetData overloads and GetDataOneStoreInapp then scan that
 * list in insertion order.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorneren;

public class EAShopData : LZEntity
{
    public enum RewardType
    {
        Item,
        GodStone,
        None
    }
    public RewardType rewardType { get; protected set; }
    public int[] RewardIds;
    public int[] RewardValues;

    public int Price { get; protected set; }
    public string inappID { get; protected set; }
    public string oneInappID { get; protected set; }
    public float priceUsd { get; protected set; }

    public EAShopData(JSONObject data = null) : base(null)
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
        rewardType = Util.Parse<RewardType>(data.GetString("RewardType"));

        // Split always yields at least one piece, so both arrays are always rebuilt. Each piece
        // must parse as an int or int.Parse throws; for example, "3/7" gives {3, 7}.
        string[] itemIds = data.GetString("RewardIDs").Split('/');

        if (0 < itemIds.Length)
        {
            RewardIds = new int[itemIds.Length];
            for (int i = 0; i < itemIds.Length; i++)
            {
                RewardIds[i] = int.Parse(itemIds[i]);
            }
        }

        string[] itemValues = data.GetString("RewardValues").Split('/');

        if( 0 < itemValues.Length )
        {
            RewardValues = new int[itemValues.Length];
            for( int i = 0; i < itemValues.Length; i++ )
            {
                RewardValues[ i ] = int.Parse( itemValues[ i ] );
            }
        }

        inappID = data.GetString( "InappID" );
        oneInappID = data.GetString("OneInappID");
        priceUsd = data.GetFloat( "Price_usd" );
    }
}

public class EAShopTable : DataTable
{
    const string tableName = "EAShops";

    static List<EAShopData> s_datas = new List<EAShopData>();

    /// <summary>
    /// Static, so rows persist for the whole run and every table instance sees the same list.
    /// </summary>
    public static List<EAShopData> Datas { get {  return s_datas; } }

    public EAShopTable()
    {

    }

    public void loadDatas()
    {

        LoadLocalFile(tableName, true);
    }

    public override void InsertData(List<JSONObject> datas)
    {
        if (datas != null)
        {
            for (int i = 0; i < datas.Count; i++)
            {
                EAShopData newData = new EAShopData(datas[i]);
                // Rows the list already Contains are skipped, so repeated loads do not add them
                // twice.
                if (!Datas.Contains(newData))
                {
                    Datas.Add(newData);
                }
            }
        }
    }
    public static EAShopData GetData(int id)
    {
        for (int i = 0; i < Datas.Count; i++)
        {
            if (Datas[i].id == id)
            {
                return Datas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first row whose oneInappID matches, or null.
    /// </summary>
    public static EAShopData GetData( string oneInappID )
    {
        for( int i = 0; i < Datas.Count; i++ )
        {
            if( Datas[ i ].oneInappID == oneInappID )
            {
                return Datas[ i ];
            }
        }
        return null;
    }

    public static List<string> GetDataOneStoreInapp()
    {
        List<string> productList = new List<string>();
        for (int i = 0; i < Datas.Count; i++)
        {
            // Keeps only ids longer than one character, so null, empty and one-character ids are
            // left out.
            if (Datas[i].oneInappID != null && 1 < Datas[i].oneInappID.Length)
            {
                productList.Add(Datas[i].oneInappID);
            }
        }

        return productList;
    }
}
