/*
 * Parses tower floor rows, each holding an enemy animal's stats and its rewards, and keeps them in
 * a static list looked up by id. While parsing, each row also builds an EARewardsData from its
 * animal's item. The animal and item tables must therefore be loaded first.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorneren;

public class EATowerData : LZEntity
{
    public int AnimalID { get; protected set; }
    public int HP { get; protected set; }
    public int Attack { get; protected set; }
    public int Defence { get; protected set; }
    public int RewardGemValue { get; protected set; }
    public int RewardGold { get; protected set; }
	public int AdRewardGold { get; protected set; }

	/// <summary>
	/// Rebuilt on every Init or Update from the fields above.
	/// </summary>
	public EARewardsData rewardsData;

    public EATowerData(JSONObject data = null) : base(null)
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
        AnimalID = data.GetInt("AnimalID");
        HP = data.GetInt("HP");
        Attack = data.GetInt("Attack");
        Defence = data.GetInt("Defence");
        RewardGemValue = data.GetInt("RewardGemValue");
        RewardGold = data.GetInt("RewardGold");
		AdRewardGold = data.GetInt( "AdRewardGold" );

		// Both lookups must find a row; a null animal or item row throws on the member access that
		// follows.
		EAAnimalData animalData = EAAnimalTable.GetData(AnimalID);
        EAItemData itemData = EAItemTable.GetData(EAItemTable.GetItemID(animalData.unitType));
        // The row id becomes the floor. RewardGemValue becomes the amount of the item mapped from
        // the animal's unit type.
        rewardsData = new EARewardsData(id, AnimalID, RewardGold, itemData.id, RewardGemValue);
    }
}

public class EATowerTable : DataTable
{
    const string tableName = "EATowers";

    static List<EATowerData> s_datas = new List<EATowerData>();

    public static List<EATowerData> Datas { get { return s_datas; } }

    public EATowerTable()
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
                EATowerData newData = new EATowerData(datas[i]);
                // Rows the list already Contains are skipped.
                if (!Datas.Contains(newData))
                {
                    Datas.Add(newData);
                }
            }
        }
    }
    public static EATowerData GetData(int id)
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
}
