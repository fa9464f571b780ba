/*
 * Static list of advancement rows shared by all instances, filled from the local "EAAdvancement"
 * table and searched by id in order, returning null when no row matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAAdvancementTable : Lorneren.DataTable {
	private const string tableName = "EAAdvancement";
	static List<EAAdvancementData> s_datas = new List<EAAdvancementData>();

	public static List<EAAdvancementData> Datas {
		get { return s_datas; }
	}

	public void loadDatas() {
		LoadLocalFile(tableName, true);
	}

	public override void InsertData(List<JSONObject> datas) {
		if (datas != null) {
			for (int i = 0; i < datas.Count; ++i) {
				EAAdvancementData data = new EAAdvancementData(datas[i]);
				if (!Datas.Contains(data)) {
					Datas.Add(data);
				}
			}
		}
	}
	
	static public EAAdvancementData GetData(int id) {
		for (int i = 0; i < Datas.Count; ++i) {
			if (Datas[i].id == id) {
				return Datas[i];
			}
		}
		return null;
	}
}
