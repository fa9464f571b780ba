/*
 * Parses one achievement row: the type from its enum name, and three slash-separated integer lists
 * (goals, reward item ids and reward values) aligned by level index. MaxLevel is the number of
 * goals, and the getters return -1 for any level outside 0 to MaxLevel - 1.
 */
using UnityEngine;
using System;

public class EAAchievementData : LZEntity {

	public enum AchievementType {
		AnimalGrade1, //절화동물
		AnimalGrade2, //특수동물
		AnimalGrade3, //고대동물
		AnimalGrade4, //판타지동물
		AnimalGrade5, //신화동물
		ShowAd,
		Dungeon,
		ParceOut,
		ClassUp,
		Fusion,
		EnchantSuccess,
		EnchantFail,
		VsWin,
		VsLose,
		WeeklyRaid,
		None
	}

	public AchievementType Type { get; protected set; }

	public int MaxLevel { get; protected set; }

	public int[] Goals;

	public int[] RewardItemIds;

	public int[] RewardValues;

    public EAAchievementData(JSONObject data = null) : base(null) {
		Init(data);
	}

	public override void Init(JSONObject data) {
		base.Init(data);

		setDatas(data);
	}

	public override void Update(JSONObject data) {
		base.Update(data);

		setDatas(data);
	}

	/// <summary>
	/// Example: Goals "10/50/100" gives {10, 50, 100} and MaxLevel 3. Split always returns at least
	/// one element, so an empty field yields one empty string for int.Parse.
	/// </summary>
	private void setDatas(JSONObject data) {
		Type = Util.Parse<AchievementType>(data.GetString("Type"));

		string[] goals = data.GetString("Goals").Split('/');
		MaxLevel = goals.Length;
		if (0 < goals.Length) {
			Goals = new int[goals.Length];
			for (int i = 0; i < goals.Length; ++i) {
				Goals[i] = int.Parse(goals[i]);
			}
		}

		string[] rewardItemIds = data.GetString("RewardItemId").Split('/');

		if (0 < rewardItemIds.Length) {
			RewardItemIds = new int[rewardItemIds.Length];
			for (int i = 0; i < rewardItemIds.Length; ++i) {
				RewardItemIds[i] = int.Parse(rewardItemIds[i]);
			}
		}

		string[] rewardValues = data.GetString("RewardItemValue").Split('/');
		
		if (0 < rewardValues.Length) {
			RewardValues = new int[rewardValues.Length];
			for (int i = 0; i < rewardValues.Length; ++i) {
				RewardValues[i] = int.Parse(rewardValues[i]);
			}
		}
	}

	/// <summary>
	/// The range check uses MaxLevel, the goal count, for all three getters, so the reward lists
	/// are expected to be at least that long.
	/// </summary>
	public int GetGoal(int level) {
		if (0 <= level && level < MaxLevel) {
			return Goals[level];
		} 
		return -1;
	}

	public int GetRewardItemId(int level) {
		if (0 <= level && level < MaxLevel) {
			return RewardItemIds[level];
		} 
		return -1;
	}

	public int GetRewardValue(int level) {
		if (0 <= level && level < MaxLevel) {
			return RewardValues[level];
		} 
		return -1;
	}
}
