/*
 * Carries the item to fuse and the enchant popup that opened the fusion popup.
 */
using UnityEngine;

public class EAFruitItemFusionPopupData : PopupData
{
	public FruitItem fruitItem;
    public EAFruitItemEnchantPopup Popup;

	public EAFruitItemFusionPopupData(FruitItem fruitItem, EAFruitItemEnchantPopup popup)
	{
		this.fruitItem = fruitItem;
        Popup = popup;
    }
}
