/*
 * Shows one day of an attendance reward grid: the day number, an icon chosen by reward type, the
 * reward value, and a Spine animation that marks a completed day. Show sets the static state and,
 * for a completed day, runs the animation fast. ShowRewardAnimation later replays it from the
 * start at normal speed.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class AttendanceCell : MonoBehaviour {

	public UISprite m_goldSprite;
	public UISprite m_godStoneSprite;
	public UISprite m_itemSprite;
	public GameObject m_spineObject;
	public UILabel m_valueLabel;
	public UILabel m_dayLabel;
	
	private AttendanceData m_data;
	
	public SkeletonAnimation m_spine;

	public void Show(AttendanceData data, bool isComplete, int depth) {
		m_data = data;

		if(m_spineObject) {
			m_spineObject.SetActive(isComplete);
		}
		
		if(m_spine) {
			MeshRenderer mr = m_spine.GetComponent<MeshRenderer>();
			if(mr) {
				// Spine draws through a MeshRenderer rather than the UI panel, so its sorting
				// order is taken from the caller's depth to place it among the UI.
				mr.sortingOrder = depth;
			}
			if(isComplete) {
                // At ten times speed with no looping, a completed day reaches the end of the
                // animation almost at once.
                m_spine.timeScale = 10;
                m_spine.state.SetAnimation(0, "animation", false);
			}
		}
		if(data) {
			if(m_dayLabel) {
				m_dayLabel.text = string.Format("DAY {0}", data.id);
			}
			if(m_goldSprite) {
				m_goldSprite.cachedGameObject.SetActive(data.rewardType == RewardType.Gold);
			}
			if(m_godStoneSprite) {
				m_godStoneSprite.cachedGameObject.SetActive(data.rewardType == RewardType.GodStone);
			}
			if(m_itemSprite) {
				m_itemSprite.cachedGameObject.SetActive(data.rewardType == RewardType.Item);
				if(data.rewardType == RewardType.Item) {
                    EAItemData item = EAItemTable.GetData(data.RewardID);
                    m_itemSprite.spriteName = item.IconFileName;
                    // The item sprite is set to its atlas image's native size and then scaled
                    // down: 0.5 for costume heads and 0.55 for every other item.
                    m_itemSprite.width = m_itemSprite.GetAtlasSprite().width;
                    m_itemSprite.height = m_itemSprite.GetAtlasSprite().height;
				    m_itemSprite.cachedTransform.localScale = item.itemType == EAItemData.ItemType.CostumeHead ? new Vector3(0.5f, 0.5f, 1) : new Vector3(0.55f, 0.55f, 1);
				}
			}
			if(m_valueLabel) {
				m_valueLabel.text = string.Format("{0}", data.RewardValue);
			}
		}
	}

	public void ShowRewardAnimation() {
		if(m_spine) {
			if(m_spineObject) {
				m_spineObject.SetActive(true);
			}
			m_spine.timeScale = 1;
			m_spine.Initialize(true);
			m_spine.state.SetAnimation(0, "animation", false);
		}
	}

}
