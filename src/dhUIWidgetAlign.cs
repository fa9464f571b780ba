/*
 * Fills a UIGrid with count cells. The template widget is the first cell; extra copies are
 * instantiated into the grid or destroyed, and m_objects holds only the copies. After
 * repositioning, it works out the grid's total size from cell size and count and passes it to
 * AlignItem.FixedSize.
 */
using System.Collections.Generic;
using UnityEngine;

public class dhUIWidgetAlign : MonoBehaviour
{
    public UIGrid m_grid;
    public UIWidget m_item;
    public AlignItem m_alignItem;

    public Vector2 m_size = Vector2.zero;

    private List<UIWidget> m_objects = new List<UIWidget>();

    /// <summary>
    /// Number of cells, template included, so it is never below 1.
    /// </summary>
    private int m_count = 1;

    public void Show(int count)
    {
        if ((null == m_grid) || (null == m_item))
        {
            return;
        }

        if (1 != m_count && m_count > count)
        {
            // Removes m_count - max(count,1) copies, starting from the front of the list: m_count
            // 5 and count 2 destroys indices 2, 1 and 0, which leaves one copy plus the template.
            for (int i = (m_count - Mathf.Max(count, 1) - 1); i >= 0; --i )
            {
                DestroyImmediate(m_objects[i].gameObject);
                m_objects.RemoveAt(i);
            }

            m_count = count;
        }

        // A count of 0 hides the template instead of destroying it.
        m_item.gameObject.SetActive((0 == count) ? false : true);
        if (1 < count)
        {
            // If the template already sits in the grid, the loop keeps the existing cells: m_count
            // 2 and count 4 creates two copies. Otherwise the loop starts at 1.
            for (int i = ((m_item.transform.parent == m_grid.transform) ? m_count : 1); i < count; ++i )
            {
                UIWidget item = Instantiate(m_item);

                if (item)
                {
                    // Setting parent keeps the world transform, so localScale is then copied back
                    // from the template.
                    item.transform.parent = m_grid.transform;
                    item.transform.localScale = m_item.transform.localScale;

                    m_objects.Add(item);
                }
            }
        }

        m_grid.Reposition();

        m_count = Mathf.Max(count, 1);

        switch (m_grid.arrangement)
        {
            case UIGrid.Arrangement.Horizontal :
                // Uses count, not m_count: cellWidth 100 with count 3 gives (300, cellHeight), and
                // count 0 gives width 0. Any other arrangement leaves m_size as it was.
                m_size = new Vector2(m_grid.cellWidth * count, m_grid.cellHeight);
                break;

            case UIGrid.Arrangement.Vertical :
                m_size = new Vector2(m_grid.cellWidth, m_grid.cellHeight * count);
                break;
        }

        if (m_alignItem)
        {
            m_alignItem.FixedSize = m_size;
        }
    }
}
