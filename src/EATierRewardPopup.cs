/*
 * Shows the reward for reaching a tier. EATierRewardPopupData carries the tier row, and the popup
 * plays a sound, lists the gold and an optional item in reward cells, sets the tier icon, and
 * lifts the effect Spine above the popup.
 */
using UnityEngine;

public class EATierRewardPopupData : PopupData
{
	public EATierData tierData;
	public EATierRewardPopupData( EATierData data )
	{
		tierData = data;
	}
}


public class EATierRewardPopup : PopupUI
{
	public UIGrid				m_grid;
	public UISprite				m_iconSprite;
	public DungeonRewardCell[]	m_cells;
	public Spine.Unity.SkeletonAnimation	m_effectSpine;

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null )
	{
		EATierRewardPopupData rewardPopupData = popupData as EATierRewardPopupData;
		// The sound plays even when popupData is not EATierRewardPopupData, in which case only
		// base setup runs.
		SoundManager.instance.PlaySound( SoundManager.SoundType.effect, "get_sound", false );


		if( rewardPopupData != null )
		{
			System.Collections.Generic.List<DungeonReward>	rewards = new System.Collections.Generic.List<DungeonReward>();

			rewards.Add(new DungeonReward(rewardPopupData.tierData.RewardGold));

			// An item ID of 0 means no item, so one or two rewards are shown, and m_cells needs at
			// least two entries.
			if( rewardPopupData.tierData.RewardItemID != 0 )
			{
				rewards.Add(new DungeonReward(rewardPopupData.tierData.RewardItemID, rewardPopupData.tierData.RewardItemValue));
			}

			for (int i=0; i<rewards.Count; i++)
			{
				m_cells[i].Show(rewards[i]);
			}

			if( m_grid )
			{
				m_grid.Reposition();
			}

			if( m_iconSprite )
			{
				m_iconSprite.spriteName = rewardPopupData.tierData.IconFileName;
			}

			if( m_effectSpine )
			{
				MeshRenderer meshRender = m_effectSpine.GetComponent<MeshRenderer>();

				if( meshRender )
				{
					// One above defaultDrawOrder plus 10 per stacked popup, so the effect draws
					// over the popup's own layer.
					meshRender.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + 1;
				}
			}
		}

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );	
	}
}
