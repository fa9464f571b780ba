/*
 * Holds rank tiers, each with an inclusive Min–Max score range, a promotion reward of gold and an
 * optional item, instant reward values and an icon name. EATierTable keeps them in one static
 * list. GetData finds a tier by id, and GetDataWithScore finds the tier whose range holds a score;
 * the rank manager uses the second to get the player's current tier.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorneren;

public class EATierData : LZEntity
{
    public int Min { get; protected set; }
    public int Max { get; protected set; }
    public int RewardGold { get; protected set; }
    public int RewardItemID { get; protected set; }
    public int RewardItemValue { get; protected set; }
    public int InstantRewardGold { get; protected set; }
    public int InstantRewardItemValue { get; protected set; }
    public float InstantRewardItemRate { get; protected set; }
    public string IconFileName { get; protected set; }
    
    public EATierData(JSONObject data = null) : base(null)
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
        // Min and Max are the bounds GetDataWithScore matches a score against.
        Min = data.GetInt("Min");
        Max = data.GetInt("Max");
        RewardGold = data.GetInt("RewardGold");
        RewardItemID = data.GetInt("RewardItemID");
        RewardItemValue = data.GetInt("RewardItemValue");
        IconFileName = data.GetString("IconFileName");
        InstantRewardGold = data.GetInt("InstantRewardGold");
        InstantRewardItemValue = data.GetInt("InstantRewardItemValue");
        InstantRewardItemRate = data.GetFloat("InstantRewardItemRate");
    }
}

public class EATierTable : DataTable
{
    const string tableName = "EATiers";

    static List<EATierData> s_datas = new List<EATierData>();

    public static List<EATierData> Datas { get { return s_datas; } }

    public EATierTable()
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
                EATierData newData = new EATierData(datas[i]);
                // Rows the list already Contains are skipped.
                if (!Datas.Contains(newData))
                {
                    Datas.Add(newData);
                }
            }
        }
    }
    public static EATierData GetData(int id)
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
    /// The scan starts at index 1, so the first loaded row is never returned here. Both bounds are
    /// inclusive, e.g. Min 100 and Max 199 match both 100 and 199. With no matching range it
    /// returns null.
    /// </summary>
    public static EATierData GetDataWithScore( int score )
    {
        for (int i = 1; i < Datas.Count; i++)
        {
            if( Datas[i].Min <= score && Datas[i].Max >= score  )
            {
                return Datas[i];
            }
        }

        return null;
    }
}
