/*
 * Shop popup that lists every animal in EAAnimalTable, lets the player select one and buys it with
 * gold. SetPopupInfo fills the grid from sort(), and the grid reports a first cell to
 * onSelectFirstAnimalCell. SelectCell then updates the lock notice, info panel, price and buy
 * button for the chosen entry. The buy button re-checks gold after each purchase.
 */
using System.Collections.Generic;
using UnityEngine;

public class EABuyAnimalPopup : PopupUI
{
    public UIScrollView m_scrollView;
    public EABuyAnimalGrid m_grid;
    public EAAnimalInfoUI m_animalInfoUI;
    public UILabel m_priceLabel;
    public UILabel m_lockDescLabel;
    public AlignTools m_priceAlignTools;
    public GameObject m_lockObject;
    public dhUILabelButton m_buyButton;

    EAAnimalData.UnitType m_sortUnitType;
    /// <summary>
    /// Left at 0, which sorts grades ascending.
    /// </summary>
    int m_sortGrade;

    /// <summary>
    /// Set by the first onSelectFirstAnimalCell call so only that cell is auto-selected.
    /// </summary>
    bool isFirstInitAnimalCell;

    EABuyAnimalCell m_selectCell;

    public EAAnimalData SelectAnimalData;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        m_grid.SetPopup(gameObject);

        List<ListDataBase> list = new List<ListDataBase>();

        List<EAAnimalData> dl = sort();

        for (int i = 0; i < dl.Count; ++i)
        {
            list.Add(dl[i]);
        }

        m_grid.UpdateList(list);

        EATopMenu.Instance.SetDepth(defaultDrawOrder + 10 * popupStack.Count + 2);

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onSelectFirstAnimalCell(EABuyAnimalCell cell)
    {
        if (!isFirstInitAnimalCell)
        {
            isFirstInitAnimalCell = true;
            SelectCell(cell);
        }
    }

    List<EAAnimalData> sort()
    {
        EAAnimalData.UnitType type = m_sortUnitType;

        // Sorts a copy, so EAAnimalTable.Datas keeps its own order. Same grade with matching type
        // (or filter None) sorts by ascending id; otherwise matching types sort by grade. When
        // types differ under a filter, entries of the filter type come first and the rest follow
        // by ascending unitType, so a filter-type entry precedes any other whatever their grades.
        var list = new List<EAAnimalData>(EAAnimalTable.Datas);
        list.Sort(delegate (EAAnimalData x, EAAnimalData y)
        {
            if (x.Grade == y.Grade)
            {
                if (x.unitType == y.unitType || type == EAAnimalData.UnitType.None)
                {
                    return x.id < y.id ? -1 : 1;
                }
            }

            if (x.unitType == y.unitType || type == EAAnimalData.UnitType.None)
            {
                if(m_sortGrade == 0)
                    return x.Grade < y.Grade ? -1 : 1;
                else
                    return x.Grade > y.Grade ? -1 : 1;
            }
            else
            {
                if(type != x.unitType && type == y.unitType)
                {
                    return 1;
                }
                else if(type == x.unitType && type != y.unitType)
                {
                    return -1;
                }
                else
                {
                    return x.unitType < y.unitType ? -1 : 1;
                }
            }
        });

        return list;
    }

    void _updateSelectAnimalInfoUI()
    {
        if(m_selectCell && m_buyButton && m_buyButton.Sprite)
        {
            // Buyable only when the price is at most the user's gold; for example, price 1000 with
            // 999 gold locks the button.
            bool enable = m_selectCell.animalData.Price <= EAUser.Instance.gold;

            m_buyButton.Sprite.spriteName = enable ? "btn_blue_l" : "btn_lock";
            if(m_buyButton.Button)
                m_buyButton.Button.enabled = enable;
        }
    }

    public void SelectCell(EABuyAnimalCell cell)
    {
        if (m_selectCell != cell)
        {
            if (m_selectCell)
                m_selectCell.Unselect();

            if (cell)
                cell.Select();

            m_selectCell = cell;

            SelectAnimalData = cell.animalData;

            // Locked while the user's tower is below Lock, or always when Lock is -1. For example,
            // Lock 5 with tower 3 is locked, and the label shows the BuyAnimalLock text formatted
            // with 5.
            bool locked = EAUser.Instance.tower < cell.animalData.Lock || cell.animalData.Lock == -1;
            if (m_lockObject)
            {
                m_lockObject.SetActive(locked);
            }

            if (m_buyButton)
            {
                // A locked animal has no buy button, so the gold check runs only for unlocked
                // ones.
                m_buyButton.cacheGameObject.SetActive(!locked);

                if(!locked)
                    _updateSelectAnimalInfoUI();
            }

            if (locked && m_lockDescLabel)
            {
                m_lockDescLabel.text = cell.animalData.Lock == -1 ? LangPack.Get("BuyAnimalHiddenLock") : string.Format(LangPack.Get("BuyAnimalLock"), cell.animalData.Lock);
            }

            if (m_animalInfoUI)
            {
                m_animalInfoUI.Show(cell.animalData, defaultDrawOrder + 10 * (popupStack.Count - 1) + 1);
                // Locked animals are drawn at half brightness.
                m_animalInfoUI.SetAnimalSpineColor(locked ? new Color(.5f, .5f, .5f) : Color.white);
            }

            if (m_priceLabel)
            {
                // Formats with thousands separators and at least one digit, so 12500 shows as
                // 12,500 and 0 as 0.
                m_priceLabel.text = string.Format("{0:#,###0}", cell.animalData.Price);
            }

            if (m_priceAlignTools)
            {
                m_priceAlignTools.SetAlign();
            }
        }
    }

    public void onClickBuyButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy");
        EAUser.Instance.BuyAnimal(SelectAnimalData);

        // Re-evaluated after buying, since the purchase may leave less gold than the price.
        _updateSelectAnimalInfoUI();
    }
}
