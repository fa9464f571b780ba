/*
 * Fills one grid row of inventory fruit slots. Each slot shows the entry at its index along with
 * the EAFruitItemInventoryPopup found on the row's parent object. A null entry, or a row with no
 * entry array, hides the slot.
 */
using UnityEngine;

public class EAFruitItemInventoryRowCell : ListObjectBase {

	#region Variables
	public EAFruitItemInventoryCell[] m_cells;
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
		EAFruitItemInventoryPopup popup = listData.parentObject.GetComponent<EAFruitItemInventoryPopup>();
		for(int i = 0 ; i < m_cells.Length ; ++i) {
			EAFruitItemInventoryCell cell = m_cells[i];
            
			if(datas != null) {
				FruitItem fruitItem = (FruitItem)datas[i];
				if(fruitItem != null) {
					cell.Show(popup, fruitItem);
				}
                
				// Show already activates the slot for a present item; this line also hides slots
				// whose entry is null.
				cell.gameObject.SetActive (fruitItem != null);
			} else {
				cell.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
