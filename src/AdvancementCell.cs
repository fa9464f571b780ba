/*
 * Fills one step of a displayed sequence: the animal cell gets the data, the localized "Step"
 * template gets the step number, and the arrow shows only when asked; unassigned widgets are
 * skipped.
 */
using UnityEngine;

public class AdvancementCell : RHMonoBehaviour {

	public EABuyAnimalCell m_animalCell;

	public UILabel m_stepLabel;
	public UILabel m_nameLabel;
	public GameObject m_arrowObject;
	
	public void Show(EAAnimalData data, int step, bool arrow) {
		if(m_animalCell) {
			m_animalCell.Show(null, data);
		}
		if(m_stepLabel) {
			m_stepLabel.text = string.Format(LangPack.Get("Step"), step);
		}
		if(m_nameLabel) {
			m_nameLabel.text = data.name;
		}
		if(m_arrowObject) {
			m_arrowObject.SetActive(arrow);
		}
	}

}
