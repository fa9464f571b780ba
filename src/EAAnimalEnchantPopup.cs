/*
 * Runs an enchant screen for one animal. Each attempt costs gold, may use a selected enhancement
 * stone, and plays a success or fail Spine animation; auto mode chains attempts. The advancement,
 * fusion and parce-out popups are kept in ShowSubPopupUI so they close with this one, and other
 * buttons open sell, fruit-item and attribute popups. SetPopupInfo sets panel depths from the
 * popup stack, fills stone cells from the item table and refreshes. Refresh sets button states
 * from gold and enchant level. Advancement and fusion swap m_animal for the resulting animal and
 * play a boom effect that refreshes when it ends.
 */
using UnityEngine;
using Spine.Unity;

/// <summary>
/// The optional inventory popup is refreshed when this popup closes and is told when the animal is
/// sold.
/// </summary>
public class EAAnimalEnchantPopupData : PopupData {
	public EAAnimal animal;
	public EAAnimalInventoryPopup animalinventoryPopup;
	public EAAnimalEnchantPopupData (EAAnimal animal, EAAnimalInventoryPopup popup = null) {
		this.animal = animal;
		this.animalinventoryPopup = popup;
	}
}

public class EAAnimalEnchantPopup : PopupUI {

	/// <summary>
	/// The tween takes this many seconds per unit of x distance. For example, moving 530 units
	/// takes about 0.196 s.
	/// </summary>
	const float DEFAULT_STONE_DURATION_RATE = 0.00037f;    // time per unit.

	public EAAnimalInfoUI m_animalInfoUI;

	public StoneCell[] m_stoneCells;

	public UIPanel m_stoneButtonPanel;
	public UIPanel m_stoneContentPanel;
	public UIPanel m_touchEnabledPanel;
	public UIPanel m_stopAutoEnchantPanel;
	public UIPanel m_equipFruitItemButtonPanel;

	public MeshRenderer[] m_meshRenderers;    // 바닥의 떡밥, 보석 등등

	public MeshRenderer m_equipFruitItemButtonMesh;

	public SkeletonAnimation m_enchantSpine;
	public SkeletonAnimation m_fusionSpine;
	public ParticleSystem m_fusionParticle;

	public dhUILabelButton m_enchantButton;
	public dhUILabelButton m_sellButton;
	public dhUILabelButton m_advancementButton;
	public dhUILabelButton m_fusionButton;
	public dhUILabelButton m_parceOutButton;

	public dhTweenPosition m_stoneContentDhTweenPosition;

	public GameObject m_stopAutoEnchantObject;
	public GameObject m_enchantInfoObject;       // 강화레벨 10,20 강화 확률 업 말풍선.
	public TweenAlpha m_enchantInfoTweenAlpha;

	/// <summary>
	/// Base draw order for this popup, set in SetPopupInfo and used for panels, meshes, the top
	/// menu and the info UI.
	/// </summary>
	int m_depth = 0;

	EAAnimalEnchantPopupData m_popupData;
	EAAnimal m_animal;

	/// <summary>
	/// While true, the end of each enchant animation starts another attempt.
	/// </summary>
	bool isAutoEnchant = false;

	StoneCell m_selectStoneCell;

	/// <summary>
	/// Holds the open advancement, fusion or parce-out popup so OnDestroy can close it. The
	/// advancement popup clears it when that popup is destroyed.
	/// </summary>
	public PopupUI ShowSubPopupUI;

	/// <summary>
	/// Tracks whether the stone list is open, so the next stone-button press moves it the other
	/// way.
	/// </summary>
	bool isStoneView = false;

	Vector3 HIDE_STONE_POSITION = new Vector3(530f, 0f, 0f);

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {

		EAAnimalEnchantPopupData _popupData = popupData as EAAnimalEnchantPopupData;

		m_popupData = _popupData;
		m_animal = _popupData.animal;

		// panel depth init
		m_depth = defaultDrawOrder + 10 * popupStack.Count + 1;
		if(m_stoneContentPanel) {
			m_stoneContentPanel.depth = m_depth + 6;
			m_stoneContentPanel.sortingOrder = m_depth + 6;
		}
		if(m_stoneButtonPanel) {
			m_stoneButtonPanel.depth = m_depth + 7;
			m_stoneButtonPanel.sortingOrder = m_depth + 7;
		}
		for(int i = 0; i < m_meshRenderers.Length; i ++) {
			m_meshRenderers[i].sortingOrder = m_depth + 5;
		}

		// topmenu
		EATopMenu.Instance.SetDepth(m_depth + 1);

		if(m_equipFruitItemButtonPanel) {
			// Rounds down to a multiple of ten and adds a fixed step. For 121 that gives 120 + 7 =
			// 127, the touch blocker 128 and the stop-auto panel 129, so the stop-auto panel sits
			// above the panel that blocks touches during enchanting.
			m_equipFruitItemButtonPanel.sortingOrder = m_depth - (m_depth % 10) + 7;
			m_equipFruitItemButtonPanel.depth = m_equipFruitItemButtonPanel.sortingOrder;
		}
		if(m_equipFruitItemButtonMesh) {
			m_equipFruitItemButtonMesh.sortingOrder = m_depth - (m_depth % 10) + 7;
		}
		if(m_touchEnabledPanel) {
			m_touchEnabledPanel.sortingOrder = m_depth - (m_depth % 10) + 8;
			m_touchEnabledPanel.depth = m_touchEnabledPanel.sortingOrder;
		}
		if(m_stopAutoEnchantPanel) {
			m_stopAutoEnchantPanel.sortingOrder = m_depth - (m_depth % 10) + 9;
			m_stopAutoEnchantPanel.depth = m_stopAutoEnchantPanel.sortingOrder;
		}

		int stonCellIdx = 0;
		// Walks the item table in order and puts each enhanced stone into the next cell. The cell
		// index advances only when that cell exists.
		for(int i = 0; i < EAItemTable.Datas.Count; i ++) {
			EAItemData itemData = EAItemTable.Datas[i];
			if(itemData.itemType == EAItemData.ItemType.EnhancedStone) {
				StoneCell cell = m_stoneCells[stonCellIdx];
				if(cell) {
					cell.Show(itemData, this);
					stonCellIdx ++;
				}
			}
		}

		Refresh();

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	/// <summary>
	/// Closes any open sub-popup, refreshes the inventory popup, and refreshes the lobby when this
	/// animal is the representative one. These steps run between the two tutorial calls.
	/// </summary>
	protected override void OnDestroy () {

        // 튜토리얼
        EAUser.Instance.completeTutorial();

        base.OnDestroy ();

		if(ShowSubPopupUI) {
			ShowSubPopupUI.HideUI();
		}

		if(m_popupData && m_popupData.animalinventoryPopup) {
			m_popupData.animalinventoryPopup.Refresh();
		}

		if(EALobbyUI.Instance && EAUser.Instance.RepresentativeAnimal == m_animal) {
			EALobbyUI.Instance.Refresh();
		}
		// 튜토리얼
		EAUser.Instance.nextTutorial();
	}

	public override void Refresh () {
		base.Refresh ();

		if(m_animal) {

			EAAnimal animal = m_animal;

			if(m_animalInfoUI) {
				m_animalInfoUI.Show(animal, m_depth + 2);
			}

			// The cost of the next attempt is this level's table price times the animal's enchant
			// price. For example, 3 × 50 = 150, so the button is enabled only when the animal is
			// not at max enchant and gold is at least 150.
			EAEnchantProbabilityData enchantData = EAEnchantProbabilityTable.GetData(animal.enchant + 1);

			if(animal) {

				if(m_enchantButton) {

					bool isEnchant = !animal.isMaxEnchant && enchantData.Price * animal.Data.EnchantPrice <= EAUser.Instance.gold;

					if(m_enchantButton.Sprite) {
						m_enchantButton.Sprite.spriteName = isEnchant? "btn_blue_l": "btn_lock";
					}
					if(m_enchantButton.Label && enchantData) {
						m_enchantButton.Label.text = string.Format("{0:#,###0}", enchantData.Price * animal.Data.EnchantPrice);
					}
					if(m_enchantButton.Button) {
						m_enchantButton.Button.enabled = isEnchant;
					}
					// At max enchant the enchant button is hidden and the parce-out button is
					// shown instead.
					m_enchantButton.cacheGameObject.SetActive(!animal.isMaxEnchant);

				}

				if(m_parceOutButton) {
					m_parceOutButton.cacheGameObject.SetActive(animal.isMaxEnchant);
				}

				if(m_advancementButton) {
					// 진화
					bool isAdvancement = !(animal.isMaxEnchant && animal.Data.Grade == 5);
					if(m_advancementButton.Button) {
						m_advancementButton.Button.enabled = isAdvancement;
					}
					if(m_advancementButton.Sprite) {
						m_advancementButton.Sprite.spriteName = !isAdvancement? "btn_lock": "btn_blue_l";
					}
				}

				if(m_sellButton && m_sellButton.Label) {
					m_sellButton.Label.text = string.Format("{0:#,###0}", animal.Price);
				}
			}

		}

		// The stone cells are refreshed even when no animal is set.
		for(int i = 0; i < m_stoneCells.Length; i ++) {
			m_stoneCells[i].Refresh();
		}
	}

	/// <summary>
	/// Works as a toggle. Pressing the selected cell again deselects it and clears the stone
	/// preview in the info UI, while pressing another cell moves the selection and previews that
	/// cell's stone.
	/// </summary>
	public void SelectStoneCell(StoneCell cell) {

		if(m_selectStoneCell) {
			m_selectStoneCell.UnSelect();
		}

		if(m_selectStoneCell == cell) {
			m_selectStoneCell = null;
			if(m_animalInfoUI) {
				m_animalInfoUI.EquipStone(null);
				m_animalInfoUI.Refresh();
			}
			return;
		}

		if(cell) {
			cell.Select();
		}

		m_selectStoneCell = cell;
		if(m_animalInfoUI) {
			m_animalInfoUI.EquipStone(cell.ItemData);
			m_animalInfoUI.Refresh();
		}

	}

	public void onAdvancement() {
		if(m_animal) {
			// A null result leaves the current animal in place. On success the boom effect's end
			// handler refreshes the view for the new animal.
			EAAnimal newAnimal = EAUser.Instance.AdvancementAnimal(m_animal);
			if(newAnimal != null) {
				showBoomEffect();
				m_animal = newAnimal;
			}
		}
	}

	public void onFusion(EAAnimal animal) {
		if(m_animal) {
			EAAnimal newAnimal = EAUser.Instance.ComposeAnimal(m_animal, animal);
			if(newAnimal != null) {
				showBoomEffect();
				m_animal = newAnimal;
			}
		}
	}

	/// <summary>
	/// Blocks touches while the fusion animation plays. When it ends, it plays the boom sound and
	/// particles, schedules Refresh and a cheer 0.1 s later, unblocks touches, and asks for the
	/// review popup and a video ad.
	/// </summary>
	void showBoomEffect() {

		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "fusion_voice", false);
		if(m_touchEnabledPanel) {
			m_touchEnabledPanel.cachedGameObject.SetActive(true);
		}

		if(m_fusionSpine) {

			m_fusionSpine.gameObject.SetActive(true);
			m_fusionSpine.Initialize(true);
			m_fusionSpine.state.SetAnimation(0, "animation", false);
			m_fusionSpine.state.End += delegate(Spine.AnimationState state, int trackIndex) {
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "boom", false);
				if(m_fusionParticle) {
					m_fusionParticle.gameObject.SetActive(true);
					m_fusionParticle.Play();
				}

				Invoke("Refresh", 0.1f);
				Invoke("playVoiceCheer", 0.1f);
				if(m_touchEnabledPanel) {
					m_touchEnabledPanel.cachedGameObject.SetActive(false);
				}

                // 리뷰팝업
                EAUser.Instance.ShowReviewPopup();
				EAAdvertisements.instance.ShowAd(true, null, "video");
            };
		}
	}

	void playVoiceCheer() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "voice_cheer", false);
	}

	/// <summary>
	/// Restarts the 2-second hide timer, so repeated calls keep the bubble visible longer.
	/// </summary>
	void showEnchantInfo() {
		CancelInvoke("hideEnchantInfo");
		Invoke("hideEnchantInfo", 2);
		if(m_enchantInfoTweenAlpha) {
			m_enchantInfoTweenAlpha.PlayForward();
		}
	}

	void hideEnchantInfo() {
		CancelInvoke("hideEnchantInfo");
		if(m_enchantInfoTweenAlpha) {
			m_enchantInfoTweenAlpha.PlayReverse();
		}
	}

	/// <summary>
	/// Blocks touches first. Every branch either unblocks them directly or leaves that to the end
	/// of the enchant animation.
	/// </summary>
	void onEnchant() {
		if(m_touchEnabledPanel) {
			m_touchEnabledPanel.cachedGameObject.SetActive(true);
		}

		EAAnimal animal = m_animal;
		if(animal) {
			// At max enchant there is nothing to attempt, so auto mode stops and touches are
			// unblocked.
			if(animal.isMaxEnchant) {

				isAutoEnchant = false;
				if(m_touchEnabledPanel) {
					m_touchEnabledPanel.cachedGameObject.SetActive(false);
				}
				if(m_stopAutoEnchantObject) {
					m_stopAutoEnchantObject.SetActive(false);
				}
			} else {

				EAEnchantProbabilityData enchantData = EAEnchantProbabilityTable.GetData(animal.enchant + 1);

				// Gold is taken before the roll. The selected stone's item id goes to the animal's
				// enchant, or -1 when no stone is selected.
				if(EAUser.Instance.UseGold((int)(enchantData.Price * animal.Data.EnchantPrice))) {
					bool isSuccess = false;
					if(animal.onEnchant(m_selectStoneCell != null? m_selectStoneCell.ItemData.id: -1)) {
						isSuccess = true;

						// 업적
						EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.EnchantSuccess, 1);
					} else {
						// 업적
						EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.EnchantFail, 1);

						// Shows the info bubble when an attempt fails at enchant level 10 or 20.
						if(animal.enchant == 10 || animal.enchant == 20) {
							showEnchantInfo();
						}
					}

					if(m_enchantSpine) {
						m_enchantSpine.gameObject.SetActive(true);
						m_enchantSpine.Initialize(true);
						m_enchantSpine.state.SetAnimation(0, isSuccess? "success": "fail", false);
						// Auto mode plays the result animation 1.5 times faster.
						m_enchantSpine.state.TimeScale = isAutoEnchant? 1.5f: 1f;
						m_enchantSpine.state.End += delegate(Spine.AnimationState state, int trackIndex) {
							m_enchantSpine.gameObject.SetActive(false);
							if(m_touchEnabledPanel) {
								m_touchEnabledPanel.cachedGameObject.SetActive(false);
							}
							// Each finished animation starts the next attempt while auto mode is
							// on. The chain ends at max enchant, when gold runs out, or when stop
							// is pressed.
							if(isAutoEnchant) onClickEnchantButton();
						};
					}

					SoundManager.instance.PlaySound(SoundManager.SoundType.effect, isSuccess? "power_up_voice": "power_up_fail_voice", false);
					SoundManager.instance.PlaySound(SoundManager.SoundType.effect, isSuccess? "upgrade": "btn_fail", false);

					Refresh();

				} else {
					// 골드가 없어
					if(m_stopAutoEnchantObject) {
						// Without enough gold, auto mode stops and its stop button and touch
						// blocker are hidden.
						m_stopAutoEnchantObject.SetActive(false);
					}
					isAutoEnchant = false;
					if(m_touchEnabledPanel) {
						m_touchEnabledPanel.cachedGameObject.SetActive(false);
					}
				}
			}
		}
	}

	public void onClickEnchantButton() {
        // 튜토리얼
        EAUser.Instance.completeTutorial();
        onEnchant();
        // 튜토리얼
        EAUser.Instance.nextTutorial();
    }

	public void onClickAutoEnchant() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		
		isAutoEnchant = true;
		if(m_stopAutoEnchantObject) {
			m_stopAutoEnchantObject.SetActive(isAutoEnchant);
		}
		// Starts the first attempt. Later attempts come from the animation end handler.
		onEnchant();
	}
	public void onClickStopAutoEnchant() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		
		isAutoEnchant = false;
		if(m_stopAutoEnchantObject) {
			m_stopAutoEnchantObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes a confirmation first. After the sale the popup hides and the inventory popup is told
	/// the animal was sold.
	/// </summary>
	public void onClickSellButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		EAAnimal animal = m_animal;

		if(animal) {
			EAAnimalSellPopupData popupData = new EAAnimalSellPopupData(LangPack.Get("SellAnimalTitle"), animal.Price);
			PopupUI.ShowPopup(PopupType.EAAnimalSellPopup, popupData, delegate () {
				SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);
				EAUser.Instance.SellAnimal(animal, delegate() {
					HideUI();

					if(m_popupData && m_popupData.animalinventoryPopup) {
						m_popupData.animalinventoryPopup.DidSelectSellAnimal();
					}
				});
			});
		}
	}

	public void onClickAdvancementButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		if(m_animal) {

			// Passes the required item id for the animal's unit type, the amount needed, a lack
			// flag that is true while the animal is not at max enchant, the description and this
			// popup. Confirming runs onAdvancement.
			EAAnimalAdvancementPopupData popupData = new EAAnimalAdvancementPopupData(EAItemTable.GetItemID(m_animal.Data.unitType), m_animal.Data.AdvancementValue, !m_animal.isMaxEnchant, LangPack.Get("AdvancementDesc"), this);
			ShowSubPopupUI = PopupUI.ShowPopup(PopupType.EAAnimalAdvancementPopup, popupData, delegate() {
				onAdvancement();
			});
		}
	}

	public void onClickFusionButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		if(m_animal) {

			EAAnimalFusionPopupData popupData = new EAAnimalFusionPopupData(m_animal, this);
			ShowSubPopupUI = PopupUI.ShowPopup(PopupType.EAAnimalFusionPopup, popupData);
		}
	}

	public void onClickParceOutButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		if(m_animal) {

			EAAnimalParceOutPopupData popupData = new EAAnimalParceOutPopupData(m_animal, this);
			ShowSubPopupUI = PopupUI.ShowPopup(PopupType.EAAnimalParceOutPopup, popupData, delegate () {
				// 용이주머니 획득 확률
				float rate = UnityEngine.Random.Range(0.0f, 1.0f);
				EAParceOutData parceOut = EAParceOutTable.GetDataWithGrade(m_animal.Data.Grade);
				if(parceOut) {
					EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.ParceOut, 1);
					int idx = 0;
					for(int i = 0; i < parceOut.itemRates.Length; i ++) {
						if(rate < parceOut.itemRates[i]) {
							idx = i;
						}
					}

					EAItemData itemData = EAItemTable.GetData(parceOut.ItemIds[idx]);
					EAParceOutRewardPopupData data = new EAParceOutRewardPopupData(itemData, true, 1);
					PopupUI.ShowPopup(PopupType.EAParceOutRewardPopup, data, delegate () {
                        HideUI();

                        // 리뷰팝업
                        EAUser.Instance.ShowReviewPopup();
                    });

					// 해당 동물 삭제
					EAUser.Instance.RemoveAnimal(m_animal);
					EAUser.Instance.AddItem(itemData.id, 1);
				}
			});
		}
	}

	public void onClickStoneButton() {

		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		if(m_stoneContentDhTweenPosition) {
			m_stoneContentDhTweenPosition.Stop();
			// Tweens from the current position, so pressing again mid-move reverses smoothly. The
			// duration scales with the distance left.
			m_stoneContentDhTweenPosition.from = m_stoneContentDhTweenPosition.transform.localPosition;
			m_stoneContentDhTweenPosition.to = !isStoneView? Vector3.zero: HIDE_STONE_POSITION;
			m_stoneContentDhTweenPosition.duration = Mathf.Abs((m_stoneContentDhTweenPosition.from - m_stoneContentDhTweenPosition.to).x) * DEFAULT_STONE_DURATION_RATE;
			m_stoneContentDhTweenPosition.Play();
			isStoneView = !isStoneView;
		}
	}

	public void onClickAttributeButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		PopupUI.ShowPopup(PopupType.AttributePopup);
	}

	public void onClickLevelInfoButton() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		showEnchantInfo();
	}

	public void onClickEquipFruitItem() {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		EAEquipFruitItemPopupData popupData = new EAEquipFruitItemPopupData(m_animal);
		PopupUI popup = PopupUI.ShowPopup(PopupType.EAEquipFruitItemPopup, popupData);
		// Refreshes this popup when the fruit-item popup is destroyed, so equipment changes show
		// up.
		popup.onDestroyCallback = delegate () {
			Refresh();
		};
	}
}
