/*
 * Lists the fruit items that can be fused with the item passed in the popup data, lets the player
 * pick one, and hands that pick back to the parent popup. SetPopupInfo filters the manager's fruit
 * items into the grid. Cell taps come back through SelectCell, which keeps a single selection and
 * re-evaluates the fusion button. The fusion button calls onFusion on the parent popup held in the
 * popup data and then closes. On destroy, the parent's ShowSubPopupUI reference is cleared.
 */
using UnityEngine;

public class EAFruitItemFusionPopup : PopupUI
{
	public EAAnimalFusionGrid		m_grid;
	public dhUISpriteButton			m_fusionButton;

	private EAFruitItemFusionPopupData	m_popupData;
	/// <summary>
	/// The single highlighted cell; it is swapped in SelectCell and also gates whether the fusion
	/// button is usable.
	/// </summary>
	private EAFruitItemFusionCell		m_selectCell = null;

	public FruitItem 				SelectFruitItem	= null;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		EAFruitItemFusionPopupData data = popupData as EAFruitItemFusionPopupData;
		m_popupData = data;

		m_grid.SetPopup(this.gameObject);

		// Without data or a source fruit item the grid is left as it was, but the fusion button is
		// still refreshed below.
		if( data != null && data.fruitItem != null )
		{
			System.Collections.Generic.List<ListDataBase> total = new System.Collections.Generic.List<ListDataBase>();
			foreach( System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<FruitItem>> pair in EAFruitItemManager.Instance.FruitItems )
			{
				for( int i = 0; i < pair.Value.Count; i++ )
				{
					// Candidates must match the source item's grade and must not be equipped on an
					// animal.
					if( pair.Value[i].Grade != data.fruitItem.Grade || pair.Value[i].EquipAnimal != null )
						continue;

					// The source item itself is excluded by Key, and only fully enchanted items
					// qualify as material.
					if( pair.Value[i].Key != data.fruitItem.Key && pair.Value[i].isMaxEnchant )
					{
						total.Add(pair.Value[i]);
					}
				}
			}
			
			m_grid.UpdateList(total, 0, false);

		}

		updateFusionButton();

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	protected override void OnDestroy ()
	{
		if( m_popupData != null && m_popupData.Popup )
		{
			m_popupData.Popup.ShowSubPopupUI = null;
		}

		base.OnDestroy ();
	}

	private void updateFusionButton()
	{
		if( m_fusionButton && m_fusionButton.Sprite && m_fusionButton.Button )
		{
			bool isLock = false;
			// A missing source item leaves the button unlocked by this rule, so only the selection
			// check below decides.
			if( m_popupData != null && m_popupData.fruitItem != null )
			{
				if(m_popupData.fruitItem.isMaxEnchant == false)
					isLock = true;
			}

			// The sprite and the button's enabled state follow the same condition: locked when the
			// source item is not max enchant or nothing is selected yet.
			m_fusionButton.Sprite.spriteName = isLock || m_selectCell == null ? "btn_lock" : "btn_blue_l";
			m_fusionButton.Button.enabled = isLock || m_selectCell == null ? false : true;
		}
	}

	public void SelectCell(EAFruitItemFusionCell cell)
	{
		// Tapping the already selected cell changes nothing but still refreshes the button.
		if( m_selectCell != cell )
		{
			if( m_selectCell ){ m_selectCell.Unselect(); }
			if( cell ){ cell.Select(); }

			m_selectCell = cell;
			this.SelectFruitItem = cell.fruitItem;
		}

		updateFusionButton();
	}

	public void onClickFusionButton()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		// Needs a live parent popup and a chosen item; otherwise the tap only plays the sound and
		// the popup stays open.
		if( m_popupData != null && m_popupData.Popup && SelectFruitItem != null )
		{
			m_popupData.Popup.onFusion(SelectFruitItem);
			HideUI();
		}
	}
}
