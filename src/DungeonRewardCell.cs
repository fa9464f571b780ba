/*
 * Shows one dungeon reward as an animal icon, a gold amount, an item with a count, or god stones.
 * Show(DungeonReward) chooses one of the typed overloads, and each overload switches on the
 * widgets its kind needs and hides most of the others, so a reused cell can change kind.
 */
using UnityEngine;

public class DungeonRewardCell : MonoBehaviour {

	private Transform m_cacheTransform;
	/// <summary>
	/// Caches the transform on first read; Unity's null check refetches it if the cached reference
	/// has been destroyed.
	/// </summary>
	public Transform cacheTransform { get { if(!m_cacheTransform){ m_cacheTransform = transform; } return m_cacheTransform; } protected set { m_cacheTransform = value; } }
	private GameObject m_cacheGameObject;
	public GameObject cacheGameObject { get { if(!m_cacheGameObject){ m_cacheGameObject = gameObject; } return m_cacheGameObject; } protected set { m_cacheGameObject = value; } }

	public UILabel m_valueLabel;
	public UITexture m_animalIconTexture;
	public UISprite m_itemSprite;
	public GameObject m_itemObject;
	public GameObject m_wealthObject;
	public dhLabelRolling m_valueLabelRolling;

	/// <summary>
	/// The checks run in a fixed order and only the first match is shown: an animal, then gold
	/// unless it is -1, then an item unless its id is -1, then god stones by reward type. If none
	/// applies, the cell is only activated.
	/// </summary>
	public void Show(DungeonReward reward) {
		cacheGameObject.SetActive(true);
		if(reward.AnimalData != null) {
			Show(reward.AnimalData);
		}
		else if(reward.Gold != -1) {
			ShowWithGold(reward.Gold);
		}
		else if(reward.ItemID != -1) {
			Show(reward.ItemID, reward.Value);
		}
		else if(reward.rewardType == GiftCard.GiftRewardType.GodStone) {
			ShowWithGodStone(reward.Value);
		}
	}

	public void Show(EAAnimalData animalData) {
		if(m_animalIconTexture) {
			m_animalIconTexture.gameObject.SetActive(true);
			// The icon is loaded from the texture bundle at "UITexture/icon/" plus the animal's
			// icon file name.
			m_animalIconTexture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", animalData.IconImageFileName));
		}
		if(m_valueLabel) {
			m_valueLabel.gameObject.SetActive(false);
		}
		if(m_wealthObject) {
			m_wealthObject.SetActive(false);
		}
		if(m_itemObject) {
			m_itemObject.SetActive(false);
		}
	}

	public void Show(int ItemID, int value) {
		if(m_animalIconTexture) {
			m_animalIconTexture.gameObject.SetActive(false);
		}
		if(m_valueLabel) {
			m_valueLabel.gameObject.SetActive(true);
			// Uses group separators and keeps at least one digit: 12345 gives "12,345" and 0 gives
			// "0".
			m_valueLabel.text = string.Format("{0:#,###0}", value);
		}
		if(m_itemSprite) {
            EAItemData item = EAItemTable.GetData(ItemID);
            // An id missing from the item table blanks the sprite rather than dereferencing a
            // missing entry.
            m_itemSprite.spriteName = item ? item.IconFileName : string.Empty;
		}
		if(m_wealthObject) {
			m_wealthObject.SetActive(false);
		}
		if(m_itemObject) {
			m_itemObject.SetActive(true);
		}
	}

	public void ShowWithGold(int value) {
		if(m_animalIconTexture) {
			m_animalIconTexture.gameObject.SetActive(false);
		}
		// A rolling label takes priority and animates to the value; the plain label is only
		// activated and set when no rolling label is assigned.
		if(m_valueLabelRolling) {
			m_valueLabelRolling.MoveToTime(0, value);
		}
		else if(m_valueLabel) {
			m_valueLabel.gameObject.SetActive(true);
			m_valueLabel.text = string.Format("{0:#,###0}", value);
		}
		if(m_wealthObject) {
			m_wealthObject.SetActive(true);
		}
		if(m_itemObject) {
			m_itemObject.SetActive(false);
		}
	}

	public void ShowWithGodStone(int value) {
		if(m_animalIconTexture) {
			m_animalIconTexture.gameObject.SetActive(false);
		}
		if(m_valueLabelRolling) {
			m_valueLabelRolling.MoveToTime(0, value);
		}
		else if(m_valueLabel) {
			m_valueLabel.gameObject.SetActive(true);
			m_valueLabel.text = string.Format("{0:#,###0}", value);
		}
		if(m_itemSprite) {
            // God stones reuse the item slot with a fixed sprite, resized to that sprite's atlas
            // size.
            m_itemSprite.spriteName = "godstone";
            m_itemSprite.width = m_itemSprite.GetAtlasSprite().width;
            m_itemSprite.height = m_itemSprite.GetAtlasSprite().height;
		}
		if(m_wealthObject) {
			m_wealthObject.SetActive(false);
		}
		if(m_itemObject) {
			m_itemObject.SetActive(true);
		}
	}

}
