/*
 * Sets up a one-on-one duel between the user's representative animal and a tower opponent, and
 * shows a result panel when the duel ends. The opponent comes from the tower table entry for the
 * user's current floor. A win moves the user's tower floor up by one.
 */
using UnityEngine;

public class EADuelPopup : PopupUI {

    public UILabel m_endPopupLabel;
    public GameObject m_endPopup;
    public EADuelLayer m_duelLayer;
	void Start () {
        EAAnimal myAnimal = null;
        EAAnimal enemyAnimal = null;

        myAnimal = EAUser.Instance.RepresentativeAnimal;

        // The floor is capped at the table size, so with 30 entries and tower 35 the entry for 30
        // is used.
        EATowerData data = EATowerTable.GetData(Mathf.Min(EATowerTable.Datas.Count, EAUser.Instance.tower));

        enemyAnimal = new EAAnimal(EAAnimalTable.GetData(data.AnimalID), data.Attack, data.Defence, data.HP, 0, 0);


        if (m_duelLayer) {
            m_duelLayer.FinishedCallback = (bool isWin) => {
                EndDuel(isWin);
            };
            m_duelLayer.Show(myAnimal, enemyAnimal);
            m_duelLayer.Play();
        }

        if (m_endPopup) {
            m_endPopup.SetActive(false);
        }


	}

    void EndDuel(bool isWin) {
        if (m_endPopup) { 
            m_endPopup.SetActive(true);

            if (m_endPopupLabel) {
                // The label shows one of two fixed texts, picked by isWin.
                m_endPopupLabel.text = isWin ? "성공" : "실패";
            }

            // This runs only when m_endPopup is assigned, so without it a win does not raise the
            // floor.
            if (isWin) {
                EAUser.Instance.tower++;
            }

        
        }
    }
}
