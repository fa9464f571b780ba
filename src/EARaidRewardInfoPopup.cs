/*
 * Opens a grid with one reward cell per entry of EARaidBossTable.Datas, built once at open time
 * from the grid's template item and then laid out.
 */
using System.Collections.Generic;
using UnityEngine;

public class EARaidRewardInfoPopup : PopupUI
{
    public ScrollViewGrid m_grid;

    private List<RaidBossRewardCell> m_cells = new List<RaidBossRewardCell>();

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if(null != m_grid && null != m_grid.scrollViewItem)
        {
            // An empty boss table leaves the grid empty, and nothing is built when the grid or its
            // template is unassigned.
            for (int i = 0; i < EARaidBossTable.Datas.Count; ++i)
            {
                var obj = GameObject.Instantiate(m_grid.scrollViewItem.gameObject);
                obj.transform.parent = m_grid.transform;
                obj.transform.localScale = Vector3.one;
                var cell = obj.GetComponent<RaidBossRewardCell>();
                cell.Show(EARaidBossTable.Datas[i]);
                m_cells.Add(cell);
            }
            m_grid.reposition();
        }



        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
