/*
 * Popup that lists candidate animals to fuse with a given animal and hands the chosen one back to
 * the popup that opened it. SetPopupInfo builds the candidate list from the user's animals.
 * SelectCell keeps one highlighted cell and mirrors its animal into SelectAnimal.
 * updateFusionButton reads both the popup data and the selection to lock or enable the button, and
 * the button calls onFusion on the parent before hiding this popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EAAnimalFusionPopup : PopupUI
{
    public EAAnimalFusionGrid m_grid;
    public dhUISpriteButton m_fusionButton;

    EAAnimalFusionPopupData m_popupData;
    EAAnimalFusionCell m_selectCell;

    public EAAnimal SelectAnimal;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EAAnimalFusionPopupData data = popupData as EAAnimalFusionPopupData;

        m_popupData = data;

        m_grid.SetPopup(gameObject);

        if(data != null && data.Animal != null)
        {
            List<ListDataBase> list = new List<ListDataBase>();

            // Within each list, scanning stops at the first animal whose grade differs from the
            // source animal's, so only the leading same-grade run is offered. The source itself
            // (matched by Key) and any animal not at max enchant are skipped.
            foreach(var pair in EAUser.Instance.Animals)
            {
                for(int i = 0; i < pair.Value.Count; ++i)
                {
                    if(pair.Value[i].Data.Grade != data.Animal.Data.Grade)
                        break;

                    if (pair.Value[i].Key != data.Animal.Key && pair.Value[i].isMaxEnchant)
                        list.Add(pair.Value[i]);
                }
            }

            m_grid.UpdateList(list);
        }

        updateFusionButton();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    protected override void OnDestroy()
    {
        if(m_popupData != null && m_popupData.Popup != null)
        {
            // Clears the parent's sub-popup reference so it doesn't keep pointing at this
            // destroyed popup.
            m_popupData.Popup.ShowSubPopupUI = null;
        }

        base.OnDestroy();
    }

    void updateFusionButton()
    {
        if (m_fusionButton && m_fusionButton.Sprite && m_fusionButton.Button)
        {
            bool locked = false;

            if (m_popupData != null && m_popupData.Animal != null && !m_popupData.Animal.isMaxEnchant)
                locked = true;

            // The button is locked when the source animal isn't at max enchant, and it is
            // clickable only when it is unlocked and a cell is selected.
            m_fusionButton.Sprite.spriteName = locked || m_selectCell == null ? "btn_lock" : "btn_blue_l";
            m_fusionButton.Button.enabled = !locked && m_selectCell != null;
        }
    }

    public void SelectCell(EAAnimalFusionCell cell)
    {
        if(m_selectCell != cell)
        {
            if (m_selectCell)
                m_selectCell.Unselect();

            if (cell)
                cell.Select();

            m_selectCell = cell;

            SelectAnimal = cell ? cell.Animal : null;
        }

        updateFusionButton();
    }

    public void onClickFusionButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (m_popupData != null && m_popupData.Popup && SelectAnimal != null)
        {
            m_popupData.Popup.onFusion(SelectAnimal);

            HideUI();
        }
    }
}
