/*
 * Fills one row of fusion cells from the list data: the cell at each index gets the animal at that
 * index, with the parent popup passed along for selection.
 */
using UnityEngine;

public class EAAnimalFusionRowCell : ListObjectBase {

	public EAAnimalFusionCell[] m_cells;

	private EAListDataBases listData
	{
		get
		{
			return (EAListDataBases)data;
		}
	}
	
	private ListDataBase[] datas
	{
		get
		{
			if(listData)
				return listData.datas;
			else
				return null;
		}
	}

	public override void setLoad ()
	{
		EAAnimalFusionPopup parentObj = listData.parentObject.GetComponent<EAAnimalFusionPopup>();
		for(int i=0;i<m_cells.Length;i++) {
			EAAnimalFusionCell cell = m_cells[i];
			// Needs at least as many data entries as cells; a null entry hides its cell, and a
			// missing array hides the whole row.
			if(datas != null) {
				EAAnimal d = ((EAAnimal)datas[i]);
				if(d != null) {
					cell.Show(parentObj, d);
				}
				cell.gameObject.SetActive(d != null);
			}
			else {
				cell.gameObject.SetActive(false);
			}
		}
	}

}
