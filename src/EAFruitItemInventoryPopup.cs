/*
 * Shows every owned fruit item in one sorted grid, and in Select mode the tapped item's details
 * appear with unequip, detail and enchant actions. A Sell mode lets several items be toggled into
 * a batch that a total-sell panel collects and sells at once. Refresh rebuilds the grid from the
 * manager and runs after each change that alters the inventory. SelectCell, IsSelectCell and the
 * sell methods all branch on m_touchMode, which onClickTotalSell sets to Sell and CloseTotalSellUI
 * or SellSelectCells set back to Select.
 */
using UnityEngine;

public class EAFruitItemInventoryPopupData : PopupData
{
	public enum ViewMode
	{
		Team,
		None
	}
	public ViewMode			viewMode	= ViewMode.None;

	public EAFruitItemInventoryPopupData(EAFruitItemInventoryPopupData.ViewMode viewMode)
	{
		this.viewMode = viewMode;
	}
}

public class EAFruitItemInventoryPopup : PopupUI
{
	/// <summary>
	/// Only Select and Sell are handled by SelectCell and IsSelectCell; in any other mode a tap
	/// does nothing and no cell reports as selected.
	/// </summary>
	public enum TouchMode
	{
		Select	= 0,
		Sell	= 1,
		Team	= 2,
		None,
	}

	public UIScrollView					m_scrollView;
	public EAFruitItemInventoryGrid		m_grid;
	public Spine.Unity.SkeletonAnimation	m_stampSpine		= null;
	public Spine.Unity.SkeletonAnimation	m_sellSpine			= null;
	public UILabel						m_priceLabel		= null;
	public UILabel						m_lockDescLabel		= null;
	public AlignTools					m_priceAlignTools	= null;
	public GameObject					m_unequipLockObject	= null;
	public GameObject					m_unequipButtonObject= null;
	public GameObject					m_buyButton			= null;

	public EAFruitItemInventoryTotalSellUI	m_totalSellUI	= null;
	public UIPanel							m_totalSellPanel = null;
	public UIPanel							m_totalSellScrollPanel = null;

	public EAFruitItemInfoUI			m_fruitItemInfoUI	= null;

	public GameObject					m_emptyObject;

	public System.Action				OnDestoryCallback	= null;

	private	EAAnimalData.UnitType		m_sortUnitType		= EAAnimalData.UnitType.None;
	private TouchMode					m_touchMode			= TouchMode.Select;
	/// <summary>
	/// Lets the grid's first-cell report auto-select only once after each Refresh, so later reports
	/// don't override the player's choice.
	/// </summary>
	private bool						isFirstInitAnimalCell = false;
	/// <summary>
	/// Kept through Sell mode so CloseTotalSellUI can re-highlight it afterwards.
	/// </summary>
	private EAFruitItemInventoryCell	m_selectCell		= null;

	public FruitItem					SelectFruitItem		= null;

	private int							m_sortGrade			= 1;

	private System.Collections.Generic.List<EAFruitItemInventoryCell>	m_sellSelectCells		= new System.Collections.Generic.List<EAFruitItemInventoryCell>();
	/// <summary>
	/// The batch picked in Sell mode; SelectCell adds and removes entries by reference, and
	/// SellSelectCells sells and empties it.
	/// </summary>
	private System.Collections.Generic.List<FruitItem>					m_sellSelectFruitItems	= new System.Collections.Generic.List<FruitItem>();

	private MeshRenderer			m_stampMesh			= null;

	private object					m_animalInfoUI		= null;

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		m_grid.SetPopup(this.gameObject);

		Refresh();

		if( m_sellSpine )
		{
			MeshRenderer mesh = m_sellSpine.GetComponent<MeshRenderer>();
			if( mesh != null )
			{
				// Layers sit above the popup's base order of defaultDrawOrder + 10 per stacked
				// popup: info UI +1, sell spine +4, total-sell panel +5, its scroll panel +6. For
				// example, a base of 100 with two stacked popups gives 124, 125 and 126.
				mesh.sortingOrder = defaultDrawOrder + 10*popupStack.Count + 4;
			}
		}

		if( m_totalSellPanel )
		{
			m_totalSellPanel.depth = defaultDrawOrder + 10*popupStack.Count + 5;
			m_totalSellPanel.sortingOrder = m_totalSellPanel.depth;
		}

		if( m_totalSellScrollPanel )
		{
			m_totalSellScrollPanel.depth = defaultDrawOrder + 10*popupStack.Count + 5+1;
			m_totalSellScrollPanel.sortingOrder = m_totalSellScrollPanel.depth;
		}

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh ()
	{
		base.Refresh ();

		System.Collections.Generic.List<FruitItem> totalList = new System.Collections.Generic.List<FruitItem>();
		// Flattens every list in the manager's dictionary into one list, ignoring the dictionary
		// keys.
		foreach(System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<FruitItem>> pair in  EAFruitItemManager.Instance.FruitItems)
		{
			for( int i = 0; i < pair.Value.Count; i++ )
			{
				totalList.Add( pair.Value[i] );
			}
		}

		totalList = sort(totalList);

		System.Collections.Generic.List<ListDataBase> lastList = new System.Collections.Generic.List<ListDataBase>();
		for( int i = 0; i < totalList.Count; i++ )
			lastList.Add( totalList[i] );

		m_grid.UpdateList(lastList, 0, false);

		// The empty-state object shows only when there are no fruit items at all.
		if(m_emptyObject != null)
			m_emptyObject.SetActive(0 >= lastList.Count);

		if( m_fruitItemInfoUI )
		{
			// The info panel is hidden on every rebuild until a cell is selected again.
			m_fruitItemInfoUI.cacheGameObject.SetActive(false);
		}

		isFirstInitAnimalCell = false;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		EALobbyUI.Instance.Refresh();

		if(OnDestoryCallback != null)
			OnDestoryCallback();
	}

	public void onSelectFirstAnimalCell(EAFruitItemInventoryCell cell)
	{
		if(!isFirstInitAnimalCell)
		{
			isFirstInitAnimalCell = true;
			SelectCell(cell);
		}
	}

	/// <summary>
	/// Sorts in place and returns the same list. Order is grade descending, then Data.id ascending,
	/// then enchant descending. Example: a grade 3 item comes before any grade 2 item; among grade
	/// 2 items, id 5 comes before id 7; two id 5 items with enchant 4 and 2 keep that order.
	/// </summary>
	private System.Collections.Generic.List<FruitItem> sort(System.Collections.Generic.List<FruitItem> list)
	{
		EAAnimalData.UnitType sortUnitType = m_sortUnitType;

		//정렬!
		list.Sort ((FruitItem x, FruitItem y) => {
			if( x.Grade == y.Grade )
			{
				{
					if( x.Data.id == y.Data.id )
					{
						return y.enchant.CompareTo(x.enchant);
					}
					else
					{
						return (x.Data.id < y.Data.id) ? -1 : 1;
					}
				}
			}
			else
			{
				return ( x.Grade > y.Grade ) ? -1 : 1;
			}
		});

		return list;
	}

	public void DidSelectSellFruitItem()
	{
		// Drops the selection before rebuilding, because the selected item may no longer exist
		// after a sale.
		m_selectCell = null;
		this.SelectFruitItem = null;
		Refresh();
	}

	public void SelectCell(EAFruitItemInventoryCell cell)
	{
		if( m_touchMode == TouchMode.Select )
		{
			if( m_selectCell != cell )
			{
				if( m_selectCell ){ m_selectCell.Unselect(); }
				if( cell ){ cell.Select(); }

				m_selectCell = cell;
				// In Select mode, selecting a new cell shows its details in the info UI and
				// toggles the unequip button and lock object, which are always set to opposite
				// states.
				this.SelectFruitItem = cell.fruitItem;
			
				if( m_fruitItemInfoUI )
				{
					m_fruitItemInfoUI.Show(cell.fruitItem, defaultDrawOrder + 10*popupStack.Count + 1);
				}

				if( m_unequipButtonObject )
				{
					m_unequipButtonObject.SetActive(cell.fruitItem.EquipAnimal != null);
				}

				if( m_unequipLockObject )
				{
					m_unequipLockObject.SetActive(cell.fruitItem.EquipAnimal == null);
				}
			}
		}
		else if( m_touchMode == TouchMode.Sell )
		{
			// In Sell mode each tap toggles the item in or out of the batch and mirrors the change
			// in the total-sell panel.
			if( m_sellSelectFruitItems.Exists(x => x == cell.fruitItem) )
			{
				m_sellSelectFruitItems.Remove(cell.fruitItem);
				cell.Unselect();

				if( m_totalSellUI )
				{
					m_totalSellUI.RemoveCell(cell);
				}
			}
			else
			{
				m_sellSelectFruitItems.Add(cell.fruitItem);
				cell.Select();

				if( m_totalSellUI )
				{
					m_totalSellUI.PushCell(cell);
				}
			}
		}
	}

	public bool IsSelectCell(EAFruitItemInventoryCell cell)
	{
		if( m_touchMode == TouchMode.Select )
		{
			// Select mode compares items by reference, while Sell mode below compares them by Key.
			return m_selectCell && m_selectCell.fruitItem == cell.fruitItem;
		}
		else if( m_touchMode == TouchMode.Sell )
		{
			for( int i = 0; i < m_sellSelectFruitItems.Count; i++ )
			{
				if( m_sellSelectFruitItems[i].Key == cell.fruitItem.Key )
					return true;
			}

			return false;
		}

		return false;
	}

	public void UnselectCell(FruitItem fruitItem)
	{
		for( int i = 0; i < m_sellSelectCells.Count; i++ )
		{
			if( m_sellSelectCells[i].fruitItem.Key == fruitItem.Key )
			{
				m_sellSelectCells[i].Unselect();
				m_sellSelectCells.Remove( m_sellSelectCells[i] );
			}
		}

		// Removes the item from the pending sell batch as well, so it is no longer sold.
		if( m_sellSelectFruitItems.Exists(x => x == fruitItem) )
		{
			m_sellSelectFruitItems.Remove(fruitItem);
		}
	}

	/// <summary>
	/// Leaves Sell mode without selling. The batch is discarded and the grid rebuilt, then the
	/// earlier Select-mode cell is re-highlighted because Refresh does not clear m_selectCell.
	/// </summary>
	public void CloseTotalSellUI()
	{
		m_touchMode = TouchMode.Select;
		m_sellSelectFruitItems.Clear();
		Refresh();
		if( m_selectCell )
		{
			m_selectCell.Select();
		}
	}

	public void SellSelectCells()
	{
		m_touchMode = TouchMode.Select;

		for( int i = 0; i < m_sellSelectFruitItems.Count; i++ )
		{
			// Only the last sell call gets a completion callback, which clears the selection and
			// rebuilds the grid once for the whole batch. With an empty batch nothing is sold and
			// no refresh happens.
			if( i == (m_sellSelectFruitItems.Count - 1) )
			{
				EAFruitItemManager.Instance.SellFruitItem(m_sellSelectFruitItems[i], ()=>{
					m_selectCell = null;
					this.SelectFruitItem = null;
					Refresh();
				}, true);
			}
			else
			{
				EAFruitItemManager.Instance.SellFruitItem(m_sellSelectFruitItems[i], null, true);
			}
		}
		// Cleared right after the sell calls are issued, without waiting for their callbacks.
		m_sellSelectFruitItems.Clear();
	}

	public void onClickDetailInfoButton()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone", false);

		if (SelectFruitItem != null)
		{
			// Passes this popup as the parent of the enchant popup.
			var popupData = new EAFruitItemEnchantPopupData (SelectFruitItem, this);
			PopupUI.ShowPopup (PopupType.EAFruitItemEnchantPopup, popupData);
		}
	}

	public void onClickSellButton()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		if( SelectFruitItem != null )
		{
		}
	}

	public void onClickTotalSell()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		// Repeated taps while already in Sell mode are ignored. On entry the current cell loses
		// its highlight but stays remembered.
		if( m_touchMode != TouchMode.Sell )
		{
			m_touchMode = TouchMode.Sell;
			m_sellSelectCells.Clear();

			if( m_selectCell )
			{
				m_selectCell.Unselect();
			}

			if( m_totalSellUI )
			{
				m_totalSellUI.Show();
			}
		}
	}

	public void onClickUnequip()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

		// Unequips only when the selected item is actually on an animal, then rebuilds so the grid
		// reflects the change.
		if( m_selectCell && m_selectCell.fruitItem.EquipAnimal != null )
		{
			m_selectCell.fruitItem.EquipAnimal.Unequip(m_selectCell.fruitItem);
			Refresh();
		}
	}
}
