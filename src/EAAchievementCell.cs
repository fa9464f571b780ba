/*
 * Shows one achievement with its level steps, its progress toward the current goal and its next
 * reward. Show stores the achievement and Refresh redraws it. A click on the reward claims it,
 * saves every achievement and updates the lobby badge.
 */
using UnityEngine;

public class EAAchievementCell : MonoBehaviour {

	public UILabel m_nameLabel;
	public UILabel m_progressValueLabel;
	public UILabel m_rewardCountLabel;
	public UISprite m_iconSprite;
	public UISprite m_rewardIconSprite;
	public UISprite[] m_levelSprites;
	public GameObject m_rewardTouchObject;
	public GameObject m_nonAllCompleteObject;
	public GameObject[] m_allCompleteObjects;
	public UIProgressBar m_progressBar;

	private EAAchievement m_achievement;

	public void Show(EAAchievement achi) {
		m_achievement = achi;
		SetLayout();
	}

	public void Refresh() {
		SetLayout();
	}

	private void SetLayout() {
		if(m_achievement) {
			for(int i=0;i<m_allCompleteObjects.Length;i++) {
				m_allCompleteObjects[i].SetActive(m_achievement.isAllComplete);
			}
			if(m_nonAllCompleteObject) {
				m_nonAllCompleteObject.SetActive(!m_achievement.isAllComplete);
			}
			if(m_iconSprite) {
				m_iconSprite.spriteName = string.Format("achievement_icon_{0}", m_achievement.Data.id);
			}
			if(m_nameLabel) {
				m_nameLabel.text = m_achievement.Data.name;
			}
			// When every level is done, one extra step lights up: level 2 and not complete turns
			// steps 0 and 1 on, while level 2 and all complete turns steps 0 to 2 on.
			int level = m_achievement.isAllComplete ? m_achievement.level + 1 : m_achievement.level;
			for(int i=0;i<m_levelSprites.Length;i++) {
				m_levelSprites[i].spriteName = i < level ? "step_on" : "step_off";
			}
			if(m_progressValueLabel) {
				// NGUI colour markup shows the current value in yellow and "/ goal" in white,
				// using the goal of the current level.
				m_progressValueLabel.text = string.Format("[fdc910ff]{0}[-] [ffffffff]/ {1}[-]", m_achievement.value, m_achievement.Data.Goals[m_achievement.level]);
			}
			if(m_progressBar) {
				// A finished achievement shows a full bar; otherwise value over goal, so 30 of 120
				// gives 0.25.
				m_progressBar.value = m_achievement.isAllComplete ? 1 : (float)m_achievement.value/m_achievement.GetGoal();
			}
			if(!m_achievement.isAllComplete) {
				if(m_rewardIconSprite) {
					// Reward id 100 is drawn as god stones with a fixed sprite; any other id is
					// looked up in the item table and leaves the old sprite if the table has no
					// entry.
					if(m_achievement.GetRewardItemId() == 100) {
						m_rewardIconSprite.spriteName = "godstone";
                        m_rewardIconSprite.width = m_rewardIconSprite.GetAtlasSprite().width;
                        m_rewardIconSprite.height = m_rewardIconSprite.GetAtlasSprite().height;
					}
					else {
						EAItemData data = EAItemTable.GetData(m_achievement.GetRewardItemId());
						if(data) {
							m_rewardIconSprite.spriteName = data.IconFileName;
						}
					}
				}
				if(m_rewardCountLabel) {
					m_rewardCountLabel.text = string.Format("{0}", m_achievement.GetRewardItemValue());
				}
				if(m_rewardTouchObject) {
					// The reward button appears only when the current level is complete and not
					// yet claimed.
					m_rewardTouchObject.SetActive(m_achievement.status == EAAchievement.Status.Complete);
				}
			}
		}
	}

	public void onClickReward() {
		if(m_achievement && m_achievement.status == EAAchievement.Status.Complete) {
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);
			// Claim first, then redraw and save, so both the screen and the saved data reflect the
			// new level before the badge is recounted.
			m_achievement.onReward();
			Refresh();
			EAUser.Instance.saveAchievements();
			EALobbyUI.Instance.UpdateAchievementBadge();
		}
	}

}
