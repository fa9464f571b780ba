/*
 * Loads the raid boss table from a local file into one static list shared by all instances.
 * Lookups scan that list in order and return the first match, or null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class EARaidBossTable : Lorneren.DataTable
{
	const string tableName = "EaRaidBosss";
	
	static List<EARaidBossData> s_datas = new List<EARaidBossData>();
	public static List<EARaidBossData> Datas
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
		if(null != datas)
		{
			for(int i = 0; i < datas.Count; i++)
			{
				EARaidBossData data = new EARaidBossData(datas[i]);
				// Rows that Contains reports as already present are skipped. A null list inserts
				// nothing.
				if(false == Datas.Contains(data))
				{
					Datas.Add(data);
				}
			}
		}
	}
		
	public static EARaidBossData GetData(int id)
	{
		for (int i = 0; i < Datas.Count; i++)
		{
			if (Datas [i].id == id)
				return Datas [i];
		}
		return null;
	}

	public static EARaidBossData GetData(string day)
	{
		for (int i = 0; i < Datas.Count; i++)
		{
			if (Datas [i].Day == day)
				return Datas [i];
		}
		return null;
	}
}
