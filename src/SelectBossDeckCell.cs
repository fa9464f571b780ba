/*
 * Represents one slot of the weekly raid deck at position Index. Equip and Unequip write the
 * change to EAUser's week raid deck first, then switch between the animal cell and the empty
 * placeholder. Select and Unselect only toggle the highlight, and a tap forwards the cell to
 * SelectBossDeckUI.
 */
using System;
using UnityEngine;

public class SelectBossDeckCell : MonoBehaviour
{
    public GameObject m_emptyObject;
    public GameObject m_selectObject;
    public EAAnimalInventoryCell m_cell;
    public SelectBossDeckUI m_selectBossDeckUI;

    public EAAnimal Animal = null;
    public int Index = 0;

    /// <summary>
    /// Tracks the highlight so that Select and Unselect change the object only when the state
    /// actually flips.
    /// </summary>
    bool isSelect = false;
    public bool isEquip = false;

    public void Select()
    {
        if (!isSelect)
        {
            isSelect = true;

            if (m_selectObject)
                m_selectObject.SetActive(true);
        }
    }

    public void Unselect()
    {
        if (isSelect)
        {
            isSelect = false;

            if (m_selectObject)
                m_selectObject.SetActive(false);
        }
    }

    public void Equip(EAAnimal animal)
    {
        // Deletes any deck entry at Index and then inserts the new animal at the same position.
        EAUser.Instance.DeleteWeekRaidDeck(Index);
        EAUser.Instance.InsertWeekRaidDeck(Index, animal);

        Animal = animal;
        isEquip = true;

        if (m_cell)
        {
            m_cell.cacheGameObject.SetActive(true);
            m_cell.Show(null, animal);
        }

        if (m_emptyObject)
            m_emptyObject.SetActive(false);
    }

    public void Unequip()
    {
        // The deck entry is removed even when isEquip is false; only the visual changes are
        // guarded.
        EAUser.Instance.DeleteWeekRaidDeck(Index);

        if (isEquip)
        {
            isEquip = false;

            if (m_cell)
                m_cell.cacheGameObject.SetActive(false);

            if (m_emptyObject)
                m_emptyObject.SetActive(true);
        }
    }

    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone");

        if (m_selectBossDeckUI)
            m_selectBossDeckUI.SelectCell(this);
    }
}
