/*
 * Fills a scroll grid with one cell per achievement the user holds, lays them out, then runs the
 * shared popup setup.
 */
using System;
using UnityEngine;

public class EAAchievementPopup : PopupUI 
{
	public ScrollViewGrid				m_scrollViewGrid;
	public UIViewport 					m_viewport;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction= null, object param= null)
	{
		if (m_viewport)
			m_viewport.sourceCamera = UIManager.Instance.uiCamera;
		if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
		{
			foreach(var pair in EAUser.Instance.achievements)
			{
				// Each clone is parented under the grid with its local scale forced to one and
				// given the achievement value; reposition arranges all clones once the loop ends.
				GameObject item = Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);
				item.transform.parent = m_scrollViewGrid.transform;
				item.transform.localScale = Vector3.one;

				EAAchievementCell achievementCell = item.GetComponent<EAAchievementCell>();
				achievementCell.Show(pair.Value);
			}

			m_scrollViewGrid.reposition();
		}

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

}
