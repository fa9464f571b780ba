/*
 * Shows one owned animal's name, type icon, description, grade stars and an idle Spine model, plus
 * attack, defence, HP, enchant level, prices and enchant probability. SetPopupInfo stores the
 * animal and calls SetInfoLayout, which builds the fixed layout and ends with Refresh. Refresh
 * redraws the values that change after enchanting or selling. Buttons pay gold to enchant, sell
 * the animal, make it the representative animal, or compose it.
 */
using UnityEngine;
using Spine.Unity;

public class EAAnimalDetailPopupData : PopupData {
	public EAAnimal animal;

	public EAAnimalDetailPopupData (EAAnimal data) {
		animal = data;
	}
}

public class EAAnimalDetailPopup : PopupUI {

	const int DEFAULT_ENCHANT_PRICE = 50;

	public UILabel m_nameLabel;
	public UILabel m_descLabel;
	public UILabel m_enchantLabel;
	public UILabel m_enchantPriceLabel;
	public UILabel m_sellPriceLabel;
	public UILabel m_attackLabel;
	public UILabel m_defenceLabel;
	public UILabel m_hpLabel;
	public UILabel m_enchantProbabilityLabel;

	public Transform m_modelParent;

	public UISprite m_unitTypeIconSprite;

	public AlignTools[] m_alignTools;

	public dhUIWidgetAlign m_stars;

	public GameObject m_representativeAnimalButton;

	EAAnimalDetailPopupData m_popupData = null;

	EAAnimal m_animal = null;

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {
		EAAnimalDetailPopupData _popupData = popupData as EAAnimalDetailPopupData;
		m_popupData = _popupData;

		if(_popupData) {
			m_animal = _popupData.animal;
			SetInfoLayout(_popupData.animal.Data);
		}

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh () {
		base.Refresh ();

		if(m_animal) {
			EAEnchantProbabilityData enchantData = EAEnchantProbabilityTable.GetData(m_animal.enchant);
			// The price shown is for the next level. A null entry means there is no next level, so
			// the label reads MAX.
			EAEnchantProbabilityData nextEnchantData = EAEnchantProbabilityTable.GetData(m_animal.enchant + 1);
			if(m_enchantLabel) {
				m_enchantLabel.text = string.Format("+{0}", m_animal.enchant);
			}
			if(m_sellPriceLabel) {
				m_sellPriceLabel.text = string.Format("{0}", m_animal.Price);
			}
			if(m_enchantPriceLabel) {
				if(nextEnchantData != null) {
					// The table price is scaled by the animal's own enchant price. For example, 3
					// × 50 gives 150.
					m_enchantPriceLabel.text = string.Format("{0}", (nextEnchantData.Price) * m_animal.Data.EnchantPrice);
				} else {
					m_enchantPriceLabel.text = "MAX";
				}
			}
			if(m_attackLabel) {
				m_attackLabel.text = string.Format("Attack : {0}", m_animal.attack);
			}
			if(m_defenceLabel) {
				m_defenceLabel.text = string.Format("Defence : {0}", m_animal.defence);
			}
			if(m_hpLabel) {
				m_hpLabel.text = string.Format("HP : {0}", m_animal.hp);
			}
			if(m_representativeAnimalButton && EAUser.Instance.RepresentativeAnimal) {
				// The button is hidden when this animal is already the representative one. With no
				// representative set, it is left as is.
				m_representativeAnimalButton.SetActive(EAUser.Instance.RepresentativeAnimal.Key != m_animal.Key);
			}

			if(m_enchantProbabilityLabel) {
				// The probability is a fraction shown as a percentage, so 0.125 becomes 12.5.
				m_enchantProbabilityLabel.text = m_animal.isMaxEnchant? "EP MAX": string.Format("EP {0:###0.#0}%", m_animal.EnchantProbability * 100f);
			}
		}
	}

	public void SetInfoLayout(EAAnimalData data) {
		if(m_nameLabel) {
			m_nameLabel.text = data.name;
		}
		if(m_unitTypeIconSprite) {
			m_unitTypeIconSprite.spriteName = string.Format("buy_unittype_{0}", data.unitType.ToString().ToLower());
		}
		if(m_descLabel) {
			m_descLabel.text = data.descript;
		}

		if(m_stars) {
			m_stars.Show(data.Grade);
		}

		// Alignment runs after the labels above are filled, so it uses the new text.
		foreach(AlignTools align in m_alignTools) {
			if(align) {
				align.SetAlign();
			}
		}

		// spine_model
		if(m_modelParent) {

			// Loads the skeleton from "Animal/{Model}/SkeletonData" and builds a new model object.
			// Each call adds another model under m_modelParent.
			SkeletonAnimation spineModel = SkeletonAnimation.NewSkeletonAnimationGameObject(ResourcesManager.LoadAsset<SkeletonDataAsset>(AssetManager.AssetBundleType.None, string.Format("Animal/{0}/SkeletonData", data.Model)));
			spineModel.initialSkinName = data.Skin;
			spineModel.Initialize(true);
			spineModel.state.ClearTracks();
			spineModel.state.SetAnimation(0, "idle", true);

			spineModel.transform.parent = m_modelParent.transform;
			spineModel.transform.localPosition = new Vector3(-15.7f, 0f, 0f);
			// For example, a data Scale of 1.5 gives a scale of 0.8 × 1.5 = 1.2.
			spineModel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f) * data.Scale;
			spineModel.gameObject.layer = LayerMask.NameToLayer("UI");

			MeshRenderer meshRenderer = spineModel.GetComponent<MeshRenderer>();
			if(meshRenderer) {
				// Draws the model above this popup's panels. For example, a default order of 100,
				// two stacked popups and three panels give 100 + 20 + 3 = 123.
				meshRenderer.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + popupPanel.Length;
			}
		}

		// Fills the values that change, which Refresh alone redraws later.
		Refresh();

	}

	public void onClickEnchantButton() {
		if(m_animal) {
			if(!m_animal.isMaxEnchant) {
				// The isMaxEnchant check above ensures a next-level entry exists for the price
				// lookup.
				EAEnchantProbabilityData enchantData = EAEnchantProbabilityTable.GetData(m_animal.enchant + 1);
				// UseGold returns false when gold is short, and then nothing changes. -1 means no
				// enhancement stone is used.
				if(EAUser.Instance.UseGold((int)(enchantData.Price * m_animal.Data.EnchantPrice))) {
					m_animal.onEnchant(-1);
					Refresh();
				} else {
					// 골드를 모자라
				}
			}
		}
	}

	public void onClickSellButton() {
		if(m_animal) {
			// HideUI is passed as the callback for when the sale completes. Clearing m_animal
			// makes Refresh skip every animal field.
			EAUser.Instance.SellAnimal(m_animal, HideUI);
			m_animal = null;
			Refresh();
		}
	}

	public void onClickRepresentativeAnimal() {
		EAUser.Instance.EquipAnimal(m_animal);
		EALobbyUI.Instance.Refresh();
		// The lobby is refreshed so it shows the new representative animal before all popups
		// close.
		PopupUI.HideAllPopup();
	}

    public void onClickAdvancementAnimalButton()
    {

    }

	public void onClickComposeAnimalButton() {
		// The same animal is passed as both arguments.
		EAUser.Instance.ComposeAnimal(m_animal, m_animal);
	}

}
