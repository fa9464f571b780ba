/*
 * Runs the boss-raid team picker, a row of deck cells that mirrors EAUser.Instance.WeekRaidDeck by
 * index. Show fills the cells and selects one slot. Tapping a cell empties it and makes it the
 * target, and PushCell puts an inventory animal into the target and moves on to the next empty
 * slot. Every time an animal leaves a cell, m_popup is told to unmark it so the inventory stays in
 * step with the deck. Opening and closing scale the panel with m_tweenScale.
 */
using UnityEngine;

public class SelectBossDeckUI : MonoBehaviour 
{
	private Transform 	m_cacheTransform;
	private GameObject 	m_cacheGameObject;

	public TweenScale 				m_tweenScale;
	public SelectBossDeckCell[]		m_cells;

	public EAAnimalInventoryPopup	m_popup;

	private SelectBossDeckCell 		m_selectCell;

	public Transform cacheTransform
	{
		get
		{
			if (!m_cacheTransform)
			{
				m_cacheTransform = transform;
			}
			return m_cacheTransform;
		}
		protected set
		{
			m_cacheTransform = value;
		}
	}
	public GameObject cacheGameObject
	{
		get
		{
			if (!m_cacheGameObject)
			{
				m_cacheGameObject = gameObject;
			}
			return m_cacheGameObject;
		}
		protected set
		{
			m_cacheGameObject = value;
		}
	}

	public void Show()
	{
		_showAnimation();

		for (var i = 0; i < m_cells.Length; ++i)
		{
			m_cells[i].Unselect();
		}

		// minIdx is the first empty deck slot. For a deck of [A, null, B, null] it ends at 1. With
		// no empty slot it stays at -1, and Mathf.Max selects cell 0.
		var minIdx = -1;
		// Cells are indexed by deck position, so m_cells needs at least as many entries as
		// WeekRaidDeck.
		for (var i = 0; i < EAUser.Instance.WeekRaidDeck.Length; ++i)
		{
			if (EAUser.Instance.WeekRaidDeck[i] != null)
			{
				m_cells[i].Equip(EAUser.Instance.WeekRaidDeck[i]);
			}
			else
			{
				if (minIdx == -1)
				{
					minIdx = i;
				}
				m_cells[i].Unequip();
			}
		}

		m_selectCell = m_cells[Mathf.Max(0, minIdx)];
		m_selectCell.Select();
	}

	private void _showAnimation()
	{
		cacheGameObject.SetActive(true);
		if (m_tweenScale)
		{
			cacheTransform.localScale = Vector3.zero;
			m_tweenScale.from = Vector3.zero;
			m_tweenScale.to   = Vector3.one;
			m_tweenScale.PlayForward();
		}
	}
	private void _hideAnimation()
	{
		if (m_tweenScale)
		{
			cacheTransform.localScale = Vector3.one;
			m_tweenScale.from = Vector3.one;
			m_tweenScale.to   = Vector3.zero;
			m_tweenScale.PlayForward();
		}
	}

	/// <summary>
	/// Choosing a cell that holds an animal removes that animal: the popup unmarks it, then the
	/// cell is emptied and becomes the target for the next PushCell. A null cell simply clears the
	/// current selection.
	/// </summary>
	public void SelectCell(SelectBossDeckCell cell)
	{
		if (m_selectCell)
		{
			m_selectCell.Unselect();
		}
		if (cell)
		{
			// 이전에 선택한 캐릭터는 bool값을 비활성화
			if (m_popup && cell.isEquip)
			{
				m_popup.UnselectCell(cell.Animal);
			}

			cell.Unequip();
			cell.Select();
		}
		m_selectCell = cell;
	}

	public void PushCell (EAAnimalInventoryCell cell)
	{
		if (m_selectCell)
		{
			// The animal being replaced is unmarked in the popup before the new one is equipped,
			// so it can be picked again.
			if (m_popup && m_selectCell.isEquip)
			{
				m_popup.UnselectCell(m_selectCell.Animal);
			}
			m_selectCell.Equip(cell.Animal);
		}
		// Selection moves to the first empty cell from the left. If every cell is now full,
		// m_selectCell stays on the cell that was just filled.
		for (int i = 0; i < m_cells.Length; ++i)
		{
			if (!m_cells[i].isEquip)
			{
				SelectCell(m_cells[i]);
				break;
			}
		}
	}

	public void onClickCancel()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
		_hideAnimation();

		if (m_popup)
		{
			m_popup.CloseTotalSellUI();
		}
	}
}
