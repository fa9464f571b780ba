/*
 * Popup that shows the item ids and rates from the EAParceOutTable entry for an animal's grade,
 * one entry per cell. When it is destroyed, it clears the enchant popup's reference to it.
 */
using System;
using UnityEngine;

public class EAAnimalParceOutPopupData : PopupData
{
    public EAAnimal Animal;
    public EAAnimalEnchantPopup Popup;

    public EAAnimalParceOutPopupData(EAAnimal animal, EAAnimalEnchantPopup popup)
    {
        Animal = animal;
        Popup = popup;
    }
}

public class EAAnimalParceOutPopup : PopupUI
{
    public EAAnimalParceOutCell[] m_cells;

    EAAnimalParceOutPopupData m_popupData;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EAAnimalParceOutPopupData data = popupData as EAAnimalParceOutPopupData;

        m_popupData = data;

        if(data != null)
        {
            EAParceOutData pd = EAParceOutTable.GetDataWithGrade(data.Animal.Data.Grade);

            // Fills cell i from the entry's i-th item id and rate. m_cells needs at least as many
            // cells as the entry has ItemIds, and data.Animal must be set.
            for(int i = 0; i < pd.ItemIds.Length; ++i)
            {
                m_cells[i].Show(pd.ItemIds[i], pd.itemRates[i]);
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    protected override void OnDestroy()
    {
        if (m_popupData != null && m_popupData.Popup != null)
        {
            // Clears the enchant popup's ShowSubPopupUI so it doesn't keep referring to this
            // destroyed popup.
            m_popupData.Popup.ShowSubPopupUI = null;
        }

        base.OnDestroy();
    }
}
