/*
 * Fills one row of buy-animal slots from its EAListDataBases entries. Each non-null EAAnimalData
 * goes to the matching slot together with the EABuyAnimalPopup found on the parent object.
 */
using UnityEngine;

public class EABuyAnimalRowCell : ListObjectBase {

	#region Variables
	public EABuyAnimalCell[] m_cells;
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
		EABuyAnimalPopup popup = listData.parentObject.GetComponent<EABuyAnimalPopup>();
		for(int i=0 ; i<m_cells.Length ; ++i) {
			EABuyAnimalCell cell = m_cells[i];
            
			// With no entry array, every slot in the row is hidden.
			if(datas != null) {
				EAAnimalData animalData = (EAAnimalData)datas[i];
				if(animalData != null) {
					cell.Show(popup, animalData);
				} else {
					cell.gameObject.SetActive (false);
				}
			} else {
				cell.gameObject.SetActive(false);
			}
		}
	}
	#endregion
}
