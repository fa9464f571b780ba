/*
 * Shows one animal icon in the fusion popup and marks it selected when it is the popup's chosen
 * animal. A click plays a sound and hands this cell to the popup's SelectCell.
 */
using UnityEngine;

public class EAAnimalFusionCell : MonoBehaviour {

	public UITexture m_texture;
	public GameObject m_select;
	public EAAnimal Animal;
	private EAAnimalFusionPopup m_popup;

	public void Show(EAAnimalFusionPopup popup, EAAnimal animal) {
		Animal = animal;
		m_popup = popup;
		if(m_texture) {
			m_texture.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/icon/{0}", animal.Data.IconImageFileName));
		}
		// The casts to object force a reference comparison, so only the same animal instance
		// counts as selected, not one that merely compares equal.
		if(popup && (object)popup.SelectAnimal == (object)Animal) {
			Select();
		}
		else {
			Unselect();
		}
	}

	public void Select() {
		if(m_select) {
			m_select.SetActive(true);
		}
	}

	public void Unselect() {
		if(m_select) {
			m_select.SetActive(false);
		}
	}

	public void onClickButton() {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		if(m_popup) {
			m_popup.SelectCell(this);
		}
	}

}
