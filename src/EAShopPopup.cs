/*
 * Fills the shop cells from EAShopTable in order, then raises the Spine renderers and info panel
 * above the popup's draw order before base setup.
 */
using UnityEngine;

public class EAShopPopup : PopupUI
{
	public EAShopCell[] m_cells;
	public UIPanel		m_infoPanel;
	public MeshRenderer[] m_spineMeshRenderers;

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null )
	{
		// m_cells needs at least as many entries as EAShopTable.Datas.
		for( int buyIndex = 0; buyIndex < EAShopTable.Datas.Count; buyIndex ++ )
		{
			m_cells[buyIndex].Show( EAShopTable.Datas[buyIndex] );
		}

		for( int i = 0; i < m_spineMeshRenderers.Length; i ++ )
			m_spineMeshRenderers[i].sortingOrder = defaultDrawOrder + 10 * popupStack.Count + 1;

		if( m_infoPanel )
		{
			m_infoPanel.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + 2;
			m_infoPanel.depth = m_infoPanel.sortingOrder;
		}

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );	
	}


}
