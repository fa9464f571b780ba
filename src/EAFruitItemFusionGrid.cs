/*
 * Turns a flat item list into grid rows for a ListGridBase. UpdateList packs every rowCount items
 * into an EAListDataBases tied to the object given to SetPopup, then passes the rows to setData.
 * When refreshing, it only moves the selection and reloads the item images.
 */
using System.Collections.Generic;
using UnityEngine;

/// List View 를 Grid 형태로 변경함
public class EAFruitItemFusionGrid : ListGridBase {

	#region Variables
	public int rowCount;
	public int lineCount;

	private List<ListDataBase> _list;
	private GameObject m_popup;
	#endregion
	
	#region Custom Method
	public void Refresh(int index = -1) {
		// An index of -1 skips SetSelectedIndex and only reloads the item images.
		if(index != -1) SetSelectedIndex(index, 0, 13f);
		setAllItemImgLoad();
	}

	public void SetPopup(GameObject obj) {
		m_popup = obj;
	}

	public void UpdateList(List<ListDataBase> list, int index, bool refresh) {
		if(_list == null) _list = new List<ListDataBase>();

		if(refresh == false) {
			_list.Clear();
			// For example, 7 items with rowCount 3 give rows [0,1,2], [3,4,5] and [6,null,null],
			// with nulls padding the last row.
			for(int i=0 ; i < list.Count ; i += rowCount) {
				ListDataBase[] row = new ListDataBase[rowCount];
				for(int j=0 ; j<rowCount ; ++j) {
					row[j] = list.Count > i+j ? list[i+j] : null;
				}
				_list.Add(new EAListDataBases(m_popup, row));
			}

			if(index == -1) {
				// This is the number of rows that fit in the panel's clip height, plus one. Here
				// index is -1, which never exceeds that count, so it always becomes 0.
				var loadingCount = Mathf.CeilToInt(mPanel.baseClipRegion.w / cellHeight) + 1;
				if(index <= loadingCount) {
					index = 0;
				};
			}
			
			setData(_list, index);
		} else {
			var loadingCount = Mathf.CeilToInt(mPanel.baseClipRegion.w / cellHeight) + 1;
			// An index within the first screenful of rows resets to 0, for example index 4 when 5
			// rows fit.
			if(index <= loadingCount) {
				index = 0;
			};
			Refresh(index);
		}
	}
	#endregion
}
