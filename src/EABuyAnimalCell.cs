/*
 * Shows one purchasable animal in the buy popup's grid. Show records the animal data and the
 * popup, loads the icon and grade stars, and highlights the cell when the popup's SelectAnimalData
 * is the same object. It swaps between the locked and normal frames based on the user's tower
 * progress. Clicks play a sound and pass the cell to the popup's SelectCell.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EABuyAnimalCell : MonoBehaviour {

	#region Variables
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;

	public UITexture m_texture;
	public dhUIWidgetAlign m_stars;
	public GameObject m_frame;
	public GameObject m_lockFrame;
	public GameObject m_select;
	public EAAnimalData animalData;
	private EABuyAnimalPopup m_popup;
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
	public void Show(EABuyAnimalPopup popup, EAAnimalData animalData) {
		this.animalData = animalData;
		this.m_popup = popup;
		if (m_texture) m_texture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", animalData.IconImageFileName));
		if (m_stars) m_stars.Show(animalData.Grade);

		if (popup && popup.SelectAnimalData == animalData) {
			Select();
		} else {
			Unselect();
		}

		// The animal is locked while the user's tower is below its Lock floor, for example Lock 10
		// with tower 7; a Lock of -1 keeps it locked at any progress.
		bool isLock = EAUser.Instance.tower < animalData.Lock || animalData.Lock == -1;
		if(m_lockFrame) m_lockFrame.SetActive(isLock);
		if(m_frame) m_frame.SetActive(!isLock);
		if(popup) popup.onSelectFirstAnimalCell(this);
	}

	public void Select() {
		if (m_select) m_select.SetActive(true);
	}

	public void Unselect() {
		if (m_select) m_select.SetActive(false);
	}

	public void onClickButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
		if (m_popup) m_popup.SelectCell(this);
	}
	#endregion
}
