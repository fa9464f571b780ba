/*
 * Carries an enemy animal and its score as data for a popup.
 */
using UnityEngine;

public class EAvsPopupData : PopupData {
	public EAAnimal enemyAnimal;
	public int enemyScore;

	public EAvsPopupData(EAAnimal enemyAnimal, int enemyScore) {
		this.enemyAnimal = enemyAnimal;
		this.enemyScore = enemyScore;
	}
}
