/*
 * Fills a reward list: cell 0 always shows gold, cell 13 shows god stones only for a positive
 * count, and each item shows in the cell whose index equals its dictionary key; the grid is then
 * repositioned. Reset hides every cell.
 */
using UnityEngine;
using System.Collections.Generic;
public class EADungeonRewardUI : MonoBehaviour
{
    public DungeonRewardCell[] m_cells;

    public UIGrid m_grid;

    public void Show(int gold, Dictionary<int, int> itemDict, int godStone)
    {
        m_cells[0].cacheGameObject.SetActive(true);
        m_cells[0].Show(new DungeonReward(gold));

        if(m_cells[13] != null)
        {
            m_cells[13].cacheGameObject.SetActive(0 < godStone);

            if (godStone > 0)
                m_cells[13].Show(new DungeonReward(GiftCard.GiftRewardType.GodStone, godStone));
        }

        foreach (var item in itemDict)
        {
            // Keys index m_cells directly, so every key must be a valid cell index.
            m_cells[item.Key].Show(item.Key, item.Value);
            m_cells[item.Key].cacheGameObject.SetActive(true);

        }


        if (m_grid)
            m_grid.Reposition();
    }

    public void Reset()
    {
        for(int i = 0; i < m_cells.Length; i++)
            m_cells[i].cacheGameObject.SetActive(false);
    }
}
