/*
 * Feeds a row-based list grid. Without refresh, UpdateList packs the flat list into rows of
 * rowCount entries, wraps each row with the popup in EAListDataBases and passes the rows to
 * setData. With refresh, it only reselects an index and reloads images through Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAFruitItemInventoryGrid : ListGridBase
{
    private List<ListDataBase> _list;
    private GameObject m_popup;

    public int rowCount = 0;
    public int lineCount = 0;

    public void Refresh(int index = -1)
    {
        if (index != -1)
        {
            SetSelectedIndex(index, 0, 13);
        }

        setAllItemImgLoad();
    }

    public void SetPopup(GameObject obj)
    {
        m_popup = obj;
    }

    public void UpdateList(List<ListDataBase> list, int index, bool refresh)
    {
        if (null == _list)
            _list = new List<ListDataBase>();



        if (!refresh)
        {
            _list.Clear();

            // Short rows are padded with null: 7 items with rowCount 3 give rows of 3, 3 and 1
            // plus two nulls. rowCount must be above zero for i to advance.
            for (int i = 0; i < list.Count; )
            {
                ListDataBase[] objs = new ListDataBase[rowCount];
                for (int j = 0; j < rowCount; j++)
                {
                    objs[j] = list.Count > i + j ? list[i + j] : null;
                }

                _list.Add(new EAListDataBases(m_popup, objs));

                i += rowCount;
            }

            if (index == -1)
            {
                // itemCount is the visible row count plus one, so -1 becomes 0 here.
                int itemCount = Mathf.CeilToInt(mPanel.baseClipRegion.w / cellHeight) + 1;

                if (index <= itemCount)
                    index = 0;
            }

            setData(_list, index);
        }
        else
        {
            // An index at or below the visible rows plus one resets to 0. Clip height 400 and
            // cellHeight 100 give itemCount 5, so index 5 becomes 0 but 6 is kept.
            int itemCount = Mathf.CeilToInt(mPanel.baseClipRegion.w / cellHeight) + 1;

            if (index <= itemCount)
                index = 0;

            Refresh(index);
        }
    }
}
