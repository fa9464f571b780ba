/*
 * Renders one tower floor's reward row from the first entry of its list data: floor number, gold,
 * item icon and amount, and an animal icon. It marks the row as current when the floor equals the
 * user's tower progress and as cleared when the floor is below it. It tells the parent
 * EAAnimalTowerRewardInfoPopup when the current floor's row loads.
 */
using UnityEngine;

public class EAAnimalTowerRewardInfoCell : ListObjectBase {

	#region Variables
	public UILabel m_floorLabel;
	public UILabel m_goldLabel;
	public UILabel m_itemLabel;
	public UITexture m_texture;
	public UISprite m_itemSprite;
	public GameObject m_currentFrame;
	public GameObject m_clearFrame;
	#endregion

	#region Properties
	private EAListDataBases listData {
		get {
			return (EAListDataBases)data;
		}
	}
    
	private ListDataBase[] datas {
		get {
			if(listData) return listData.datas;
			return null;
		}
	}
	#endregion

	#region Custom Method
	public override void setLoad() {
		EARewardsData data = (datas[0]) as EARewardsData;
		if(data) {
			// The user's tower value is clamped to the table size, so once progress passes the
			// table the last floor's row still reports as current; for example, 30 table entries
			// and tower 31 compare against 30.
			if(listData && data.Floor == Mathf.Min(EATowerTable.Datas.Count, EAUser.Instance.tower)) {
				EAAnimalTowerRewardInfoPopup popup = listData.parentObject.GetComponent<EAAnimalTowerRewardInfoPopup>();
				if(popup) popup.onLoadCurrentCell();
			}
			if(m_itemSprite) {
				EAItemData itemData = EAItemTable.GetData(data.ItemID);
				m_itemSprite.spriteName = itemData.IconFileName;
			}
			if(m_texture) {
				EAAnimalData animalData = EAAnimalTable.GetData(data.AnimalID);
				m_texture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", animalData.IconImageFileName));
			}
            
			if(m_floorLabel) m_floorLabel.text = string.Format("{0}F", data.Floor);
			if(m_goldLabel) m_goldLabel.text = string.Format("{0}", data.Gold);
			if(m_itemLabel) m_itemLabel.text = string.Format("{0}", data.ItemValue);
            
			// This uses the unclamped tower value, so the current frame shows only on a row whose
			// Floor exactly equals it.
			if(m_currentFrame) m_currentFrame.SetActive(data.Floor == EAUser.Instance.tower);
			// Every floor below the user's progress counts as cleared, for example floors 1 to 6
			// when tower is 7.
			if(m_clearFrame) m_clearFrame.SetActive(data.Floor < EAUser.Instance.tower);
		}
	}
	#endregion
}
