/*
 * Shows one inventory cell per item table entry and switches between a normal view and a stone
 * combination view. ShowStoneCombinationUI enters combination mode, locks its own button and
 * preselects the first enhanced-stone cell. Stone taps through onSelectStone then feed the
 * combination UI. HideStoneCombinationUI restores the button and clears the selection, and both
 * methods act only when switching from the other mode.
 */
using UnityEngine;

public class EAItemlInventoryPopup : PopupUI
{
	public enum ViewMode
	{
		Normal,
		CombinationStoneView,
		None
	}

	public ItemInventoryCell[]	m_cells;
	public EnchantStoneCombinationUI	m_stoneCombinationUI						= null;
	public UISprite						m_stoneCombinationButtonSprite				= null;
	public BoxCollider2D				m_stoneButtonCollider						= null;

	private ViewMode					m_viewMode									= ViewMode.Normal;
	private ItemInventoryCell			m_selectItemCell							= null;

	public EAItemlInventoryPopup()
	{
		
	}

	public ViewMode viewMode
	{
		get {
			return m_viewMode;
		}
	}
	
	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		// Puts the top menu two layers above this popup's base order.
		EATopMenu.Instance.SetDepth(defaultDrawOrder + 10*popupStack.Count + 2);
		Refresh();

		m_viewMode = ViewMode.Normal;
		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh ()
	{
		// Cells are paired with table entries by index, so the table needs at least as many
		// entries as there are cells.
		for( int i = 0; i < m_cells.Length; i++ )
		{
			m_cells[i].Show(EAItemTable.Datas[i]);
		}
		base.Refresh ();
	}

	public void onSelectStone(ItemInventoryCell cell)
	{
		if( m_viewMode == ViewMode.CombinationStoneView )
		{
			// Taps outside combination mode and re-taps on the selected cell are ignored.
			if( m_selectItemCell == cell )
				return;

			if( m_selectItemCell ){ m_selectItemCell.Unselect(); }
			if( cell ){ cell.Select(); }

			m_selectItemCell = cell;
			if( m_stoneCombinationUI && cell ){ m_stoneCombinationUI.Show(cell.ItemData); }
		}
	}

	public void ShowStoneCombinationUI()
	{
		if( m_viewMode == ViewMode.Normal )
		{
			m_viewMode = ViewMode.CombinationStoneView;
			if( m_stoneCombinationUI ){ m_stoneCombinationUI.cacheGameObject.SetActive(true); }
			if( m_stoneCombinationButtonSprite ){ m_stoneCombinationButtonSprite.spriteName = "btn_lock"; }
			if( m_stoneButtonCollider ){ m_stoneButtonCollider.enabled = false; }
			for( int i = 0; i < m_cells.Length; i++ )
			{
				// Preselects the first enhanced-stone cell in cell order. If none exists, the
				// combination UI opens with nothing selected.
				if( m_cells[i].ItemData.itemType == EAItemData.ItemType.EnhancedStone )
				{
					onSelectStone(m_cells[i]);
					break;
				}
			}
		}
	}

	public void HideStoneCombinationUI()
	{
		if( m_viewMode == ViewMode.CombinationStoneView )
		{
			m_viewMode = ViewMode.Normal;
			if( m_stoneCombinationUI ){ m_stoneCombinationUI.cacheGameObject.SetActive(false); }
			if( m_stoneCombinationButtonSprite ){ m_stoneCombinationButtonSprite.spriteName = "btn_yellow_s"; }
			if( m_stoneButtonCollider ){ m_stoneButtonCollider.enabled = true; }

			if( m_selectItemCell ){ m_selectItemCell.Unselect(); }
			m_selectItemCell = null;
		}
	}

	public void onClickShowStoneCombination()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		ShowStoneCombinationUI();
	}
}
