/*
 * Re-lays out the assigned grid on request, and does nothing when no grid is set.
 */
using UnityEngine;

public class ScrollViewGrid : RHMonoBehaviour {
	public GameObject scrollViewItem;
	public UIGrid m_grid;
	public void reposition() {
		if(m_grid) {
			m_grid.Reposition();
		}
	}
}
