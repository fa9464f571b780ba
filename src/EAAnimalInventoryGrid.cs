/*
 * Packs a flat list into rows of rowCount cells and hands them to the grid base. Each row is
 * wrapped with the popup object in an EAListDataBases. A refresh call skips rebuilding and only
 * reselects and reloads images. Call SetPopup first, because rows capture m_popup when they are
 * built.
 */
using UnityEngine;
using System.Collections.Generic;
using SA.Common.Models;

public class EAAnimalInventoryGrid : ListGridBase
{

	public int rowCount;
	public int lineCount;


	List<ListDataBase> _list;
	GameObject m_popup;

	public void Refresh(int index = -1)
	{
		if (index != -1) {
			SetSelectedIndex (index);
		}
		setAllItemImgLoad ();
	}

	public void SetPopup(GameObject obj)
	{
		m_popup = obj;
	}

	public void UpdateList(List<ListDataBase> list, int index = 0, bool refresh = false)
	{
		if (null == _list) {
			_list = new List<ListDataBase> ();
		}
		if (!refresh) {
			_list.Clear ();

			// For example, rowCount 3 and 7 entries give [0,1,2], [3,4,5] and [6,null,null]. An
			// empty list gives no rows.
			for (int i = 0; i < list.Count;) {
				ListDataBase[] temps = new ListDataBase[rowCount];
				for (int j = 0; j < rowCount; j++) {
					temps [j] = (list.Count > i + j) ? list [i + j] : null;
				}
				_list.Add (new EAListDataBases (m_popup, temps));
				i += rowCount;
			}
			if (index == -1) {
				var loadingCount = Mathf.CeilToInt (mPanel.baseClipRegion.w / cellHeight) + 1;
				if (index <= loadingCount) {
					index = 0;
				}
			}
			setData (_list, index);
		} else {
			// An index not above the visible row estimate becomes 0. Clip height 500 and
			// cellHeight 120 give 6, so index 4 becomes 0 and index 9 stays.
			var loadingCount = Mathf.CeilToInt (mPanel.baseClipRegion.w / cellHeight) + 1;
			if (index <= loadingCount) {
				index = 0;
			}
			Refresh (index);
		}
	}
}
