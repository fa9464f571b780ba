/*
 * Fills one grid row of fusion slots. Each m_cells[i] shows datas[i] from the row's
 * EAListDataBases, using the EAFruitItemFusionPopup found on the row's parent object. Slots with
 * no item, or in a row with no data, are hidden.
 */
using UnityEngine;

public class EAFruitItemFusionRowCell : ListObjectBase {

	#region Variables
	public EAFruitItemFusionCell[] m_cells;
	#endregion

	#region Properties
	private EAListDataBases listData {
		get {
			return (EAListDataBases)data;
		}
	}
    
	private ListDataBase[] datas {
		get {
			if(listData) return listData.datas;
			return null;
		}
	}
	#endregion

	#region Custom Method
	public override void setLoad() {
		EAFruitItemFusionPopup popup = listData.parentObject.GetComponent<EAFruitItemFusionPopup>();
		for(int i = 0 ; i < m_cells.Length ; ++i) {
			EAFruitItemFusionCell cell = m_cells[i];
            
			if(datas != null) {
				// This indexing relies on the row array being at least m_cells.Length long; the
				// fusion grid builds rows of rowCount entries padded with nulls.
				FruitItem fruitItem = (FruitItem)datas[i];
				if(fruitItem != null) {
					cell.Show(popup, fruitItem);
				}
                
				// This hides slots that come from null padding; a present item stays active.
				cell.gameObject.SetActive (fruitItem != null);
			} else {
				cell.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
