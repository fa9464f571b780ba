/*
 * Reads an advancement row's slash-separated AnimalIDs into an int array, for example "3/7/12"
 * into {3, 7, 12}. If the field is absent, AnimalIDs keeps its previous value, which is null on
 * first Init.
 */
using UnityEngine;
using System;

public class EAAdvancementData : LZEntity {
	public int[] AnimalIDs { get; protected set; }

    public EAAdvancementData(JSONObject data = null) : base(null) {
		Init(data);
		
	}

	public override void Init (JSONObject data)
	{
		base.Init (data);
        setDatas(data);
	}
	
	public override void Update (JSONObject data)
	{
		base.Update (data);
        setDatas(data);
	}

	private void setDatas(JSONObject data) {
		if (data.Get("AnimalIDs") != null) {
			string[] animalKeys = data.GetString("AnimalIDs").Split('/');
			
			if (0 < animalKeys.Length) {
				AnimalIDs = new int[animalKeys.Length];
				for (int i = 0; i < animalKeys.Length; ++i) {
					AnimalIDs[i] = int.Parse(animalKeys[i]);
				}
			}
		}
	}
}
