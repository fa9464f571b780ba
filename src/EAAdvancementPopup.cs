/*
 * Lists the animals of one advancement entry as cells in a scroll grid. SetPopupInfo looks up the
 * entry by id, finds where the trailing zero ids begin, and creates a cell for each non-zero id
 * through createAdvancementCell, passing its 1-based slot and a flag. The grid is repositioned and
 * the shared popup setup runs last.
 */
using System;
using UnityEngine;

public class EAAdvancementPopupData : PopupData
{
    public EAAdvancementPopupData(int advancementID)
    {
        AdvancementID = advancementID;
    }

    public int AdvancementID { get; protected set; }
}

public class EAAdvancementPopup : PopupUI
{
    public ScrollViewGrid m_grid;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        EAAdvancementPopupData d = popupData as EAAdvancementPopupData;
        if (d != null)
        {
            EAAdvancementData data = EAAdvancementTable.GetData(d.AdvancementID);

            if (data != null)
            {
                // Scans back over the trailing zero ids. Example: ids [5,7,9,0,0] give unlockIdx
                // 3, then 2 after the decrement, so slots 1 and 2 get true and slot 3 gets false;
                // [5,7,9] gives the same flags.
                int unlockIdx = -1;
                for (int i = data.AnimalIDs.Length - 1; i >= 0; i--)
                {
                    if (data.AnimalIDs[i] == 0)
                    {
                        unlockIdx = i;
                    }
                    else
                    {
                        break;
                    }
                }

                if (unlockIdx == -1)
                {
                    unlockIdx = data.AnimalIDs.Length;
                }

                // After this decrement unlockIdx is the index of the last non-zero id, so only
                // that entry's flag is false; all-zero ids give -1 and no cells.
                unlockIdx -= 1;

                for (int i = 0; i < data.AnimalIDs.Length; i++)
                {
                    if (data.AnimalIDs[i] != 0)
                    {
                        AdvancementCell cell = createAdvancementCell();
                        if (cell)
                            cell.Show(EAAnimalTable.GetData(data.AnimalIDs[i]), i + 1, (i < unlockIdx));
                    }
                }
            }

            if (m_grid)
            {
                m_grid.reposition();
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    /// <summary>
    /// Returns null when the grid, its template or the AdvancementCell component is missing; the
    /// caller then skips that id.
    /// </summary>
    private AdvancementCell createAdvancementCell()
    {
        if (m_grid && m_grid.scrollViewItem)
        {
            GameObject obj = GameObject.Instantiate(m_grid.scrollViewItem);

            if (obj)
            {
                AdvancementCell cell = obj.GetComponent<AdvancementCell>();

                if (cell)
                {
                    cell.cacheTransform.parent = m_grid.cacheTransform;
                    cell.cacheTransform.localScale = Vector3.one;

                    return cell;
                }
            }
        }

        return null;
    }
}
