/*
 * Carries the animal to fuse and the enchant popup that opened the fusion popup.
 */
using UnityEngine;

public class EAAnimalFusionPopupData : PopupData {
	public EAAnimal Animal;
	public EAAnimalEnchantPopup Popup;

	public EAAnimalFusionPopupData (EAAnimal animal, EAAnimalEnchantPopup popup) {
		Animal = animal;
		Popup = popup;
	}
}
