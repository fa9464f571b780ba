/*
 * Draws one reward message in the message popup and claims it when clicked. Show maps the message
 * type, and for items the item's type, to a RewardType whose ordinal picks which of m_rewardIcons
 * stays active. It then sets the gem or stone sprite or loads the animal icon, and prints the
 * reward value. onClickReward shows the shared loading indicator and asks the message to grant its
 * reward. Its completion callback refreshes the popup and hides the indicator.
 */
using UnityEngine;
using System;

public class EAMessageCell : MonoBehaviour {

	#region Variables
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public UILabel m_rewardValueLabel;
	public GameObject[] m_rewardIcons;
	public UISprite m_gemSprite;
	public UISprite m_stoneSprite;
	public UITexture m_animalTexture;

	private EAMessage m_message;
	private EAMessagePopup m_messagePopup;
	#endregion

	#region Proeprties
	public Transform cacheTransform {
		get {
			if(m_cacheTransform == null) m_cacheTransform = transform;
			return m_cacheTransform;
		}
		protected set {
			m_cacheTransform = value;
		}
	}

	public GameObject cacheGameObject {
		get {
			if(m_cacheGameObject == null) m_cacheGameObject = gameObject;
			return m_cacheGameObject;
		}
		protected set {
			m_cacheGameObject = value;
		}
	}
	#endregion

	#region Custom Method
	public void Show(EAMessage message, EAMessagePopup popup) {
		m_message = message;
		m_messagePopup = popup;
		EAItemData itemData = null;
		// None is the fallback for types not matched below and for items that are neither gems nor
		// enhanced stones.
		RewardType rewardType = RewardType.None;
		if(message.messageType == EAMessage.MessageType.Gold) {
			rewardType = RewardType.Gold;
		} else if(message.messageType == EAMessage.MessageType.Item) {
			itemData = EAItemTable.GetData(message.ItemID);
			if(itemData && itemData.itemType == EAItemData.ItemType.Gem) {
				rewardType = RewardType.Gem;
			} else if(itemData && itemData.itemType == EAItemData.ItemType.EnhancedStone) {
				rewardType = RewardType.EnchantStone;
			}
		} else if(message.messageType == EAMessage.MessageType.GodStone) {
			rewardType = RewardType.GodStone;
		} else if(message.messageType == EAMessage.MessageType.Animal) {
			rewardType = RewardType.Animal;
		}
        
		// The enum order gives Gold 0, EnchantStone 1, Gem 2, Animal 3, GodStone 4 and None 5, so
		// a gem message keeps only m_rewardIcons[2] active. When the ordinal is out of range, for
		// example None with five icons, no icon changes and the earlier states remain.
		if((int)rewardType < m_rewardIcons.Length) {
			for(int i=0 ; i<m_rewardIcons.Length ; ++i) {
				m_rewardIcons[i].SetActive(i == (int)rewardType);
			}
		}
        
		// Both sprite references must be assigned here, even though only the one matching the
		// reward type is set.
		if(message.messageType == EAMessage.MessageType.Item && itemData && m_gemSprite && m_stoneSprite) {
			if(rewardType == RewardType.EnchantStone) {
				m_stoneSprite.spriteName = itemData.IconFileName;
			} else if(rewardType == RewardType.Gem) {
				m_gemSprite.spriteName = itemData.IconFileName;
			}
		}
        
		if(message.messageType == EAMessage.MessageType.Animal && m_animalTexture) {
			// For animal messages, ItemID is looked up in the animal table rather than the item
			// table.
			m_animalTexture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", EAAnimalTable.GetData(message.ItemID).IconImageFileName));
		}
        
		if(m_rewardValueLabel) {
			m_rewardValueLabel.text = string.Format("{0}", message.Value);
		}
	}
    
	public void onClickReward() {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy");
		if(m_messagePopup) {
			CommonIndicatorManager.instance.Show ();
			// The popup refresh and the indicator hide happen only when onReward invokes this
			// callback.
			if(m_message) m_message.onReward(()=>{
				m_messagePopup.Refresh ();
				CommonIndicatorManager.instance.Hide ();
			});
		}
	}
	#endregion

	#region Enum
	/// <summary>
	/// The declaration order matters because Show uses each value's ordinal to index m_rewardIcons.
	/// </summary>
	enum RewardType
	{
		Gold,
		EnchantStone,
		Gem,
		Animal,
		GodStone,
		None
	}
	#endregion
}
