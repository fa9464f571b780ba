/*
 * Tracks one player's progress on one achievement row: a running value, the current level (an
 * index into the row's Goals) and a status. AddValue sets status to Complete when the value
 * crosses the current level's goal. onReward then grants that level's reward, moves to the next
 * level and checks the value already reached against the new goal. getSaveData writes the same
 * four keys that the dictionary constructor reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EAAchievement : Nullable {
	public enum Status {
		Progress,
		Complete,
	    Reward,
		None,
	}

    public EAAchievementData Data;

	public int value { get; protected set; }

	public int level { get; protected set; }

	/// <summary>
	/// True only when the reward has been claimed and level is at the last index, MaxLevel - 1.
	/// </summary>
	public bool isAllComplete { get {
			if (status != Status.Reward || Data.MaxLevel - 1 > level) return false;
			return true;
		} }

	public Status status = Status.None;

	public EAAchievement(EAAchievementData data) {
        Data = data;
    }

	/// <summary>
	/// Each number must be boxed as a long, as produced by deserialization, or the cast throws;
	/// Status is read back from the enum name that getSaveData writes.
	/// </summary>
	public EAAchievement(Dictionary<string, object> dict) {
		int id = (int)((long)dict["ID"]);
		value = (int)((long)dict["Value"]);
		level = (int)((long)dict["Level"]);
        status = Util.Parse<EAAchievement.Status>((string)dict["Status"]);
		Data = EAAchievementTable.GetData(id);
	}

	public Dictionary<string,object> getSaveData() {
		Dictionary<string,object> dict = new Dictionary<string, object>();
		dict.Add("ID", Data.id);
		dict.Add("Value", value);
		dict.Add("Level", level);
		dict.Add("Status", status.ToString());
		return dict;
	}

	public void AddValue(int v) {
		int beforeV = value;
		value += v;

		// Fires only on the crossing: with goal 10 and value 8, AddValue(3) gives 11 and
		// completes, but a later AddValue(1) does not complete again.
		if (beforeV < Data.Goals[level] && value >= Data.Goals[level]) {
			status = Status.Complete;
			EAUser.Instance.ShowReviewPopup();
		}
	}

	public int GetGoal() {
		return Data.GetGoal(level);
	}

	public int GetRewardItemId() {
		return Data.GetRewardItemId(level);
	}

	public int GetRewardItemValue() {
		return Data.GetRewardValue(level);
	}

	public bool onReward() {
		if (status != Status.Complete) return false;

		status = Status.Reward;

		// Reward item id 100 is paid as god stones; every other id is added to the inventory and
		// named from the item table.
		if (GetRewardItemId() == 100) {
			EAUser.Instance.AddGodStone(GetRewardItemValue());
			CommonAlertPopupData pd = new CommonAlertPopupData(string.Format(LangPack.Get("Achievement_RewardDesc"), LangPack.Get("GodStone"), GetRewardItemValue()));
			PopupUI.ShowPopup(PopupType.CommonAlertPopup, pd);
		}
		else {
			EAUser.Instance.AddItem(GetRewardItemId(), GetRewardItemValue());
			EAItemData data = EAItemTable.GetData(GetRewardItemId());
			CommonAlertPopupData pd = new CommonAlertPopupData(string.Format(LangPack.Get("Achievement_RewardDesc"), data.name, GetRewardItemValue()));
			PopupUI.ShowPopup(PopupType.CommonAlertPopup, pd);
		}

		// Value carries over between levels. With goals 5/20 and value 25 at level 0, claiming
		// moves to level 1 and status becomes Complete at once, since 25 >= 20. At the last level
		// the status stays Reward.
		if (level < Data.MaxLevel - 1) {
			++level;
			status = Status.Progress;
			if (value >= Data.Goals[level]) {
				status = Status.Complete;
			}
		}

		return true;
	}
}
