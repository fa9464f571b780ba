/*
 * Shows one fruit item in the equip popup and keeps it current. Show stores the item and popup,
 * then Refresh draws the small icon at its atlas size, the grade stars, the enchant level and the
 * grade effect. Refresh also sets the equipped marker from EquipAnimal and activates the object
 * only when an item is present. onClickButton hands selection to the popup. onClickInfoButton
 * opens the enchant popup for the item and refreshes the owning popup when that enchant popup is
 * destroyed, so changed values are redrawn.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EAEquipFruitItemCell : MonoBehaviour {

	#region Variables
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public UISprite m_sprite;
	public UISprite m_gradeEffectSprite;
	public dhUIWidgetAlign m_stars;
	public GameObject m_frame;
	public GameObject m_select;
	public GameObject m_equip;
	public GameObject m_infoObject;
	// 인챈트
	public UILabel m_enchantLabel;
	public FruitItem fruitItem;
	private EAEquipFruitItemPopup m_popup;
	#endregion

	#region Properties
	public Transform cacheTransform {
		get {
			if (!m_cacheTransform) m_cacheTransform = transform;

			return m_cacheTransform;
		}
		protected set {
			m_cacheTransform = value;
		}
	}

	public GameObject cacheGameObject {
		get {
			if (!m_cacheGameObject) m_cacheGameObject = gameObject;

			return m_cacheGameObject;
		}
		protected set {
			m_cacheGameObject = value;
		}
	}
	#endregion

	#region Custom Method
	public void Show(EAEquipFruitItemPopup popup, FruitItem fruitItem) {
		this.fruitItem = fruitItem;
		this.m_popup = popup;
		Refresh();
	}

	public void Refresh() {
		if (fruitItem) {
			if (m_sprite) {
				m_sprite.spriteName = string.Format("{0}_small", fruitItem.Data.IconPrefixFileName);
				// Width and height come from the atlas sprite so each icon keeps its native pixel
				// size instead of the widget's previous size.
				m_sprite.width = m_sprite.GetAtlasSprite().width;
				m_sprite.height = m_sprite.GetAtlasSprite().height;
			}
			if (m_stars) m_stars.Show(fruitItem.Grade);
			if (m_enchantLabel) m_enchantLabel.text = string.Format("[ffffffff]LV.[-] [fdc910ff]{0}[-]", fruitItem.enchant);
			if (m_gradeEffectSprite) {
				// Only positive grades have an effect sprite, for example grade 3 uses
				// "grade_3_small"; at grade 0 the name is left alone and the effect object is
				// hidden.
				if (0 < fruitItem.Grade) m_gradeEffectSprite.spriteName = string.Format("grade_{0}_small", fruitItem.Grade);
				m_gradeEffectSprite.cachedGameObject.SetActive(0 < fruitItem.Grade);
			}

			if (fruitItem.EquipAnimal) {
				Equip();
			} else {
				Unequip();
			}
		}
		// The item's bool conversion makes a missing item hide the whole cell; in that case none
		// of the drawing above runs.
		cacheGameObject.SetActive(fruitItem);
	}

	public void Select() {
		if (m_select) m_select.SetActive(true);
	}

	public void Unselect() {
		if (m_select) m_select.SetActive(false);
	}

	public void Equip() {
		if(m_equip) m_equip.SetActive(true);
	}

	public void Unequip() {
		if(m_equip) m_equip.SetActive(false);
	}

	public void onClickButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone");
		if (m_popup) m_popup.SelectCell(this);
	}

	public void onClickInfoButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
		Debug.Log("onClickInfoButton");
		if (fruitItem) {
			EAFruitItemEnchantPopupData popupData = new EAFruitItemEnchantPopupData(fruitItem);
			PopupUI popup = PopupUI.ShowPopup(PopupType.EAFruitItemEnchantPopup, popupData);
			// The owning popup refreshes only after the enchant popup closes, because enchanting
			// can change the level and grade this cell shows.
			popup.onDestroyCallback = () => {
				if (m_popup) m_popup.Refresh();
			};
		}
	}
	#endregion
}
