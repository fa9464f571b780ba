/*
 * Displays one owned animal as a selectable inventory slot. Show stores the animal and its popup,
 * loads the icon texture from the data's icon file name, sets the grade stars and enchant level,
 * and asks the popup whether this cell is the selected one. It turns the representative marker on
 * or off by comparing the animal with the user's representative animal. It also reports the cell
 * to the popup on every call. Clicks go to the popup's SelectCell, which owns the selection state,
 * while Select and Unselect only toggle the highlight object.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EAAnimalInventoryCell : MonoBehaviour {

	#region Variables
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public UITexture m_texture;
	public dhUIWidgetAlign m_stars;
	public GameObject m_frame;
	public GameObject m_select;
	public GameObject m_representative;
	private EAAnimalData animalData;
	public EAAnimal Animal;
	// 인챈트
	public UILabel m_enchantLabel;
	private EAAnimalInventoryPopup m_popup;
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
	public void Show(EAAnimalInventoryPopup popup, EAAnimal animal) {
		Animal = animal;
		this.animalData = animal.Data;
		this.m_popup = popup;
		if (m_texture) m_texture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", animalData.IconImageFileName));
		if (m_stars) m_stars.Show(animalData.Grade);
		// NGUI colour tags print "LV." in white and the enchant value in yellow.
		if (m_enchantLabel) m_enchantLabel.text = string.Format("[ffffffff]LV.[-] [fdc910ff]{0}[-]", animal.enchant);
        
		if (popup && popup.IsSelectCell(this)) {
			Select();
		} else {
			Unselect();
		}

		if (m_representative) m_representative.SetActive(animal == EAUser.Instance.RepresentativeAnimal);
		if (popup) {
			// This runs for every shown animal, not just the first, and the popup decides which
			// call counts; the representative cell is reported again just after.
			popup.onSelectFirstAnimalCell(this);
			if(animal == EAUser.Instance.RepresentativeAnimal) popup.SelectRepresentativeCell(this);
		}
	}

	public void Select() {
		if (m_select) m_select.SetActive(true);
	}

	public void Unselect() {
		if (m_select) m_select.SetActive(false);
	}

	public void Representative() {
		if (m_representative) m_representative.SetActive(true);
	}

	public void Unrepresentative() {
		if (m_representative) m_representative.SetActive(false);
	}

	public void onClickButton() {
		if (m_popup) m_popup.SelectCell(this);
	}
	#endregion
}
