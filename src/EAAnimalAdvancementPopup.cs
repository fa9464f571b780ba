/*
 * Fills an advancement confirmation popup with the required item and amount, the player's own
 * count of that item, and a description. It locks the confirm button when the player has too few
 * items or the data itself sets a lack flag. On destroy it clears ShowSubPopupUI on the parent
 * popup, which may be an animal enchant popup or a fruit item enchant popup, so that parent stops
 * holding this closed popup.
 */
using UnityEngine;

public class EAAnimalAdvancementPopup : PopupUI {
	public ItemInventoryCell m_needCell;
	public ItemInventoryCell m_myCell;
	public dhUISpriteButton m_advanButton;
	public UILabel m_descLabel;

	/// <summary>
	/// Starts false and is set by the item-count check and by the lack flag in the popup data.
	/// </summary>
	private bool isLack = false;

	EAAnimalAdvancementPopupData m_popupData;

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {

		EAAnimalAdvancementPopupData _popupData = popupData as EAAnimalAdvancementPopupData;
		m_popupData = _popupData;

		if(_popupData) {
			EAItemData itemData = EAItemTable.GetData(_popupData.AdvancementID);

			if(m_needCell) {
				m_needCell.Show(itemData, _popupData.AdvancementValue, false);
			}

			if(m_myCell) {
				int itemCount = EAUser.Instance.GetItemCount(_popupData.AdvancementID);
				// The third argument marks the cell as short. For example, if 5 are needed and 3
				// are owned, then 3 < 5 makes it true.
				m_myCell.Show(itemData, itemCount, itemCount < _popupData.AdvancementValue);
				isLack = itemCount < _popupData.AdvancementValue;
			}

			// The data's own lack flag also locks the button even when enough items are owned. The
			// enchant popup sets this flag while the animal is not at max enchant.
			isLack = isLack || _popupData.isLack;

			if(m_descLabel) {
				m_descLabel.text = _popupData.desc;
			}
		}
		// UP 버튼 활성화
		if(m_advanButton && isLack) {
			if(m_advanButton.Sprite) {
				m_advanButton.Sprite.spriteName = "btn_lock";
			}
			if(m_advanButton.Button) {
				m_advanButton.Button.enabled = !isLack;
			}
		}

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	protected override void OnDestroy () {
		if(m_popupData && m_popupData.Popup) {

			EAAnimalEnchantPopup animalPopup = m_popupData.Popup as EAAnimalEnchantPopup;
			if(animalPopup) {
				animalPopup.ShowSubPopupUI = null;
			} else {
				EAFruitItemEnchantPopup itemPopup = m_popupData.Popup as EAFruitItemEnchantPopup;
				if(itemPopup) {
					itemPopup.ShowSubPopupUI = null;
				}
			}
		}
		base.OnDestroy ();
	}
}
