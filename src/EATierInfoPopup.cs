/*
 * Clones a template cell under the grid for each tier after the first table entry, flags the last
 * cell, and then repositions the grid.
 */
using UnityEngine;

public class EATierInfoPopup : PopupUI
{
	public UIGrid			m_grid;
	public GameObject		m_originCell;


	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null )
	{
		if( m_originCell )
		{
			// Starting at 1 skips Datas[0]; with 5 entries, indexes 1 to 4 are shown and only
			// index 4 is passed true.
			for (int i=1; i<EATierTable.Datas.Count; i++)
			{
				GameObject cellObject = GameObject.Instantiate( m_originCell );
				cellObject.SetActive( true );
				cellObject.transform.parent = m_grid.transform;
				cellObject.transform.localScale = Vector3.one;

				if( cellObject )
				{
					TierInfoCell cell = cellObject.GetComponent<TierInfoCell>();

					if( cell )
					{
						cell.Show( EATierTable.Datas[i], (i == EATierTable.Datas.Count-1) );
					}
				}
			}

			if( m_grid )
			{
				m_grid.Reposition();
			}
		}

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );	
	}
}
