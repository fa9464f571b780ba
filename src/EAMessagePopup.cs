/*
 * Builds the message list popup from the messages currently held by EAMessageManager. SetPopupInfo
 * clones the grid's template item once per message, passing each cell its message and this popup,
 * and then lays out the grid. Refresh never creates cells. It reuses the cells made at open time,
 * refreshes the first ones from the current message list, and hides every cell past the current
 * message count.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAMessagePopup : PopupUI
{
    public ScrollViewGrid m_scrollViewGrid;
    public UIViewport m_viewport;

    private List<EAMessageCell> m_cell = new List<EAMessageCell>();
    
    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // The viewport is pointed at the shared UI camera before any cells are built.
        if(m_viewport)
        {
            m_viewport.sourceCamera = UI_Singleton<UIManager>.Instance.uiCamera;
        }
        
        // Cells are only created when both the grid and its template item are assigned; otherwise
        // the popup opens with an empty list.
        if(null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
        {
            var messages = EAMessageManager.Instance.messages;
            for (int i = 0; i < messages.Count; ++i)
            {
                var obj = GameObject.Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);
                // Each clone is parented under the grid and its scale is reset to one, so
                // reposition lays it out like the template.
                obj.transform.parent = m_scrollViewGrid.transform;
                obj.transform.localScale = Vector3.one;
                var cell = obj.GetComponent<EAMessageCell>();
                cell.Show(messages[i], this);
                m_cell.Add(cell);
            }
            m_scrollViewGrid.reposition();
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();
        var messages = EAMessageManager.Instance.messages;
        for(int i = 0; i < m_cell.Count; ++i)
        {
            if(i < messages.Count)
            {
                m_cell[i].Show(messages[i], this);
            }
            // For example, with 5 cells and 3 messages, cells 0 to 2 are re-shown and made active,
            // and cells 3 and 4 are hidden.
            m_cell[i].cacheGameObject.SetActive(i < messages.Count);
        }
    }
}
