/*
 * Represents one equipment slot in the fruit-item equip popup: it holds at most one equipped
 * fruit, mirrors it into the inventory cell view, and forwards clicks to the popup. Equip hands
 * any replaced fruit to UnequipFruitItemCallback before taking the new one, and Refresh drops the
 * fruit once the manager's inventory no longer holds that exact instance.
 */
using UnityEngine;

using System;

public class AnimalEquipFruitItemCell : MonoBehaviour
{
    public EAFruitItemInventoryCell m_fruitItemInventoryCell;
    public GameObject m_selectObject;

    public EAEquipFruitItemPopup m_popup;

    public int Index;
    private FruitItem m_equipFruitItem;

    public Action<FruitItem> UnequipFruitItemCallback;

    public void Refresh()
    {
        // Stays false when nothing is equipped, so Refresh on an empty slot hides the cell view.
        bool isContainInvenFruit = false;
        if (m_equipFruitItem)
        {
            if (EAFruitItemManager.Instance.FruitItems.ContainsKey(m_equipFruitItem.Data.id))
            {
                // Membership is checked by instance in the list stored under the fruit's data id,
                // so another fruit with the same id does not keep this one equipped.
                isContainInvenFruit = EAFruitItemManager.Instance.FruitItems[m_equipFruitItem.Data.id].Contains(m_equipFruitItem);
            }
            
        }
        
        
        if (m_fruitItemInventoryCell)
        {
            if (isContainInvenFruit)
            {
                m_fruitItemInventoryCell.Show(null, m_equipFruitItem);
            }
            else
            {
                Unequip();
            }
        }
    }

    public void Equip(FruitItem fruitItem)
    {
        if (fruitItem)
        {
            if (m_equipFruitItem && UnequipFruitItemCallback != null)
            {
                UnequipFruitItemCallback(m_equipFruitItem);
            }

            m_equipFruitItem = fruitItem;

            if (m_fruitItemInventoryCell)
            {
                m_fruitItemInventoryCell.Show(null, fruitItem);
            }
        }
    }

    public void Unequip()
    {
        m_fruitItemInventoryCell.cacheGameObject.SetActive(false);

        m_equipFruitItem = null;
    }

    public bool isEquip()
    {
        return m_equipFruitItem != null;
    }

    public void Select()
    {
        if (m_selectObject)
            m_selectObject.SetActive(true);
    }

    public void Unselect()
    {
        if (m_selectObject)
            m_selectObject.SetActive(false);
    }

    #region UI Events

    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone", false);

        if (m_popup)
        {
            m_popup.SelectEquipCell(this);
        }
        
    }

    #endregion   
}
