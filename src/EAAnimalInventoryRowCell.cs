/*
 * Fills one list row of animal inventory slots. The row's data is an EAListDataBases whose
 * parentObject carries the EAAnimalInventoryPopup. Slot i shows datas[i], and it is hidden when
 * that entry is null or the row has no entry array.
 */
using UnityEngine;

public class EAAnimalInventoryRowCell : ListObjectBase {

	#region Variables
	public EAAnimalInventoryCell[] m_cells;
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
		EAAnimalInventoryPopup popup = listData.parentObject.GetComponent<EAAnimalInventoryPopup>();
		for(int i=0 ; i<m_cells.Length ; ++i) {
			EAAnimalInventoryCell cell = m_cells[i];
            
			if(datas != null) {
				// Indexing by slot assumes the row's array holds at least m_cells.Length entries.
				EAAnimal animal = (EAAnimal)datas[i];
				if(animal != null) {
					cell.Show(popup, animal);
				}
                
				cell.gameObject.SetActive (animal != null);
			} else {
				cell.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
