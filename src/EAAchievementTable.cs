/*
 * Holds every achievement row in one static list shared by all instances. InsertData fills it from
 * the local "EAAchievement" table, and GetData scans it in order for the first matching id,
 * returning null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAAchievementTable : Lorneren.DataTable {
	private const string tableName = "EAAchievement";
	static List<EAAchievementData> s_datas = new List<EAAchievementData>();

	public static List<EAAchievementData> Datas {
		get { return s_datas; }
	}

	public void loadDatas() {
		LoadLocalFile(tableName, true);
	}

	public override void InsertData(List<JSONObject> datas) {
		if (datas != null) {
			for (int i = 0; i < datas.Count; ++i) {
				EAAchievementData data = new EAAchievementData(datas[i]);
				// Contains uses whatever equality the row class defines to skip rows already
				// present.
				if (!Datas.Contains(data)) {
					Datas.Add(data);
				}
			}
		}
	}
	
	static public EAAchievementData GetData(int id) {
		for (int i = 0; i < Datas.Count; ++i) {
			if (Datas[i].id == id) {
				return Datas[i];
			}
		}
		return null;
	}
}
