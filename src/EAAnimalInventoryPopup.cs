/*
 * Popup that lists all of the user's animals and lets the player act on them in one of three touch
 * modes. In Select mode one cell is highlighted and shown in the info panel, and the
 * representative, detail and single-sell buttons act on it. Sell mode collects cells into
 * m_sellSelectCells for a bulk sale, and Team mode collects cells for the weekly raid deck.
 * SetPopupInfo and Refresh both rebuild and sort the grid from EAUser.Instance.Animals, while
 * SelectCell and IsSelectCell answer differently depending on m_touchMode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class EAAnimalInventoryPopup : PopupUI
{
    public enum TouchMode
    {
        Select,
        Sell,
        Team,

        None,
    }

    public UIScrollView m_scrollView;
    public EAAnimalInventoryGrid m_grid;
    public EAAnimalInfoUI m_animalInfoUI;
    public SkeletonAnimation m_stampSpine;
    public SkeletonAnimation m_sellSpine;
    public UILabel m_priceLabel;
    public UILabel m_lockDescLabel;
    public AlignTools m_priceAlignTools;
    public GameObject m_lockObject;
    public GameObject m_buyButton;
    public EAAnimalInventoryTotalSellUI m_totalSellUI;
    public UIPanel m_totalSellPanel;
    public UIPanel m_totalSellScrollPanel;
    public UIPanel m_bossDeckPanel;
    public SelectBossDeckUI m_selectBossDeckUI;

    public Action OnDestoryCallback;

    EAAnimalData.UnitType m_sortUnitType;
    /// <summary>
    /// Starts as Select, the enum's first value.
    /// </summary>
    TouchMode m_touchMode;
    int m_depth;

    /// <summary>
    /// Guards onSelectFirstAnimalCell so that only the first cell reported after a rebuild is
    /// auto-selected.
    /// </summary>
    bool isFirstInitAnimalCell = false;

    EAAnimalInventoryCell m_representativeCell;
    /// <summary>
    /// Single selection for Select mode. Entering Sell or Team mode removes only its highlight and
    /// keeps the reference, so CloseTotalSellUI can restore it.
    /// </summary>
    EAAnimalInventoryCell m_selectCell;

    public EAAnimal SelectAnimal;

    MeshRenderer m_stampMesh;

    int m_sortGrade = 1;    //0 down to top, 1 top to down

    /// <summary>
    /// Multi-selection shared by Sell and Team modes. Each entry into either mode clears it, so it
    /// holds only cells chosen in the current mode.
    /// </summary>
    List<EAAnimalInventoryCell> m_sellSelectCells = new List<EAAnimalInventoryCell>();

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        m_grid.SetPopup(gameObject);

        List<EAAnimal> list = new List<EAAnimal>();

        foreach(var pair in EAUser.Instance.Animals)
        {
            for(int i = 0; i < pair.Value.Count; ++i)
            {
                list.Add(pair.Value[i]);
            }
        }

        // Every list in EAUser.Instance.Animals is flattened into one list first, so the displayed
        // order comes from sort alone.
        list = sort(list);

        // The animals are copied into a List<ListDataBase> because a List<EAAnimal> can't be
        // passed where that list type is expected.
        var ll = new List<ListDataBase>();
        for (int i = 0; i < list.Count; ++i)
            ll.Add(list[i]);

        m_grid.UpdateList(ll);

        // Draw orders are layered above a base of defaultDrawOrder plus 10 per stacked popup: info
        // depth +2, sell spine +4, sell and boss-deck panels +5, sell scroll panel +6. With
        // defaultDrawOrder 100 and two popups on the stack, the base is 120, so the scroll panel
        // gets 126 and sits over the sell panel at 125.
        if (m_sellSpine)
        {
            MeshRenderer mesh = m_sellSpine.GetComponent<MeshRenderer>();
            if (mesh)
                mesh.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + 4;
        }

        if (m_totalSellPanel)
        {
            m_totalSellPanel.depth = defaultDrawOrder + 10 * popupStack.Count + 5;
            m_totalSellPanel.sortingOrder = m_totalSellPanel.depth;
        }

        if (m_totalSellScrollPanel)
        {
            m_totalSellScrollPanel.depth = defaultDrawOrder + 10 * popupStack.Count + 5 + 1;
            m_totalSellScrollPanel.sortingOrder = m_totalSellScrollPanel.depth;
        }

        if (m_bossDeckPanel)
        {
            m_bossDeckPanel.depth = defaultDrawOrder + 10 * popupStack.Count + 5;
            m_bossDeckPanel.sortingOrder = m_bossDeckPanel.depth;
        }

        // m_depth is the depth SelectCell passes to the info panel.
        m_depth = defaultDrawOrder + 10 * popupStack.Count + 2;

        EAAnimalInventoryPopupData _data = popupData as EAAnimalInventoryPopupData;
        if (_data != null)
        {
            // Team view sets the first-init flag so no cell is auto-selected, then switches
            // straight into boss deck mode. Other view modes raise the top menu to the info depth,
            // and with no popup data neither branch runs.
            if (_data.viewMode == EAAnimalInventoryPopupData.ViewMode.Team)
            {
                isFirstInitAnimalCell = true;
                onClickBossDeck();
            }
            else
            {
                EATopMenu.Instance.SetDepth(defaultDrawOrder + 10 * popupStack.Count + 2);
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();

        List<EAAnimal> list = new List<EAAnimal>();

        foreach (var pair in EAUser.Instance.Animals)
        {
            for (int i = 0; i < pair.Value.Count; ++i)
            {
                list.Add(pair.Value[i]);
            }
        }

        list = sort(list);

        var ll = new List<ListDataBase>();
        for (int i = 0; i < list.Count; ++i)
            ll.Add(list[i]);

        m_grid.UpdateList(ll);

        if(m_animalInfoUI)
        {
            // The info panel stays visible only while an animal is selected. The sale callbacks
            // null SelectAnimal before calling Refresh, which hides the panel.
            m_animalInfoUI.cacheGameObject.SetActive(SelectAnimal != null);
        }

        // Cleared so a later onSelectFirstAnimalCell call can select a cell again.
        isFirstInitAnimalCell = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Closing the popup advances the tutorial, then runs OnDestoryCallback if one was set.
        EAUser.Instance.completeTutorial();
        EAUser.Instance.nextTutorial();

        if(OnDestoryCallback != null)
        {
            OnDestoryCallback();
        }
    }

    public void onSelectFirstAnimalCell(EAAnimalInventoryCell cell)
    {
        if (!isFirstInitAnimalCell)
        {
            isFirstInitAnimalCell = true;
            SelectCell(cell);
        }
    }

    public void SelectRepresentativeCell(EAAnimalInventoryCell cell)
    {
        m_representativeCell = cell;
    }

    List<EAAnimal> sort(List<EAAnimal> list)
    {
        EAAnimalData.UnitType type = m_sortUnitType;

        // When grades match and unit types match (or the filter is None), animals sort by id
        // descending, then by enchant descending. Across grades, m_sortGrade 0 gives ascending
        // grade and any other value gives descending. For example, grades 3 and 1 with m_sortGrade
        // 1 put the grade 3 animal first. When unit types differ under a filter, only enchant
        // decides, highest first.
        list.Sort(delegate (EAAnimal x, EAAnimal y)
        {
            if (x.Data.Grade == y.Data.Grade)
            {
                if (x.Data.unitType == y.Data.unitType || type == EAAnimalData.UnitType.None)
                {
                    if (x.Data.id == y.Data.id)
                        return y.enchant.CompareTo(x.enchant);

                    return x.Data.id > y.Data.id ? -1 : 1;
                }
            }

            if (x.Data.unitType == y.Data.unitType || type == EAAnimalData.UnitType.None)
            {
                if (m_sortGrade == 0)
                {
                    return x.Data.Grade < y.Data.Grade ? -1 : 1;
                }
                else
                {
                    if (x.Data.Grade == y.Data.Grade)
                        return y.enchant.CompareTo(x.enchant);

                    return x.Data.Grade > y.Data.Grade ? -1 : 1;
                }
            }
            else
            {
                return y.enchant.CompareTo(x.enchant);
            }
        });

        return list;
    }

    List<EAAnimalData> sort()
    {
        EAAnimalData.UnitType type = m_sortUnitType;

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
                if (m_sortGrade == 0)
                {
                    return x.Grade < y.Grade ? -1 : 1;
                }
                else
                {
                    return x.Grade > y.Grade ? -1 : 1;
                }
            }   
            else
            {
                if (type != x.unitType && type == y.unitType)
                {
                    return 1;
                }
                else if (type == x.unitType && type != y.unitType)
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

    public void DidSelectSellAnimal()
    {
        // Drops the selection before Refresh so the info panel hides and the sold animal is no
        // longer referenced.
        m_selectCell = null;
        SelectAnimal = null;

        Refresh();
    }

    public void SelectCell(EAAnimalInventoryCell cell)
    {
        if (m_touchMode == TouchMode.Select)
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

            // In Select mode, tapping the cell that is already selected plays the sound but
            // changes nothing.
            if (m_selectCell != cell)
            {
                if (m_selectCell)
                    m_selectCell.Unselect();

                if (cell)
                    cell.Select();

                m_selectCell = cell;

                SelectAnimal = cell.Animal;
                if(m_animalInfoUI)
                {
                    m_animalInfoUI.cacheGameObject.SetActive(true);
                    m_animalInfoUI.Show(cell.Animal, m_depth);
                }
            }
        }
        else if (m_touchMode == TouchMode.Sell)
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

            // In Sell mode, a tap toggles the cell in or out of the multi-selection and keeps the
            // total-sell UI in step.
            if (m_sellSelectCells.Exists(x => x == cell))
            {
                m_sellSelectCells.Remove(cell);
                cell.Unselect();

                if(m_totalSellUI)
                {
                    m_totalSellUI.RemoveCell(cell);
                }
            }
            else
            {
                m_sellSelectCells.Add(cell);
                cell.Select();

                if(m_totalSellUI)
                {
                    m_totalSellUI.PushCell(cell);
                }
            }
        }
        else if (m_touchMode == TouchMode.Team)
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone");

            // In Team mode, a tap can only add. A cell whose animal Key is already collected is
            // ignored, so removal goes through UnselectCell.
            bool exist = false;
            for (int i = 0; i < m_sellSelectCells.Count; ++i)
            {
                if (m_sellSelectCells[i].Animal.Key == cell.Animal.Key)
                {
                    exist = true;
                    break;
                }
            }

            if (exist == false)
            {
                m_sellSelectCells.Add(cell);
                cell.Select();

                if(m_selectBossDeckUI)
                {
                    m_selectBossDeckUI.PushCell(cell);
                }
            }
        }
    }

    public bool IsSelectCell(EAAnimalInventoryCell cell)
    {
        if (m_touchMode == TouchMode.Select)
        {
            // Select mode compares animal references, not Keys.
            return m_selectCell && m_selectCell.Animal == cell.Animal;
        }
        else if (m_touchMode == TouchMode.Sell)
        {
            for (int i = 0; i < m_sellSelectCells.Count; ++i)
                if (m_sellSelectCells[i].Animal == cell.Animal)
                    return true;
        }
        else if (m_touchMode == TouchMode.Team)
        {
            // Team mode checks the saved raid deck. As a side effect, any cell whose animal is in
            // the deck is recorded in m_sellSelectCells, so a later tap on it counts as already
            // chosen.
            for (int i = 0; i < EAUser.Instance.WeekRaidDeck.Length; ++i)
            {
                if (EAUser.Instance.WeekRaidDeck[i] != null
                    && EAUser.Instance.WeekRaidDeck[i].Key == cell.Animal.Key)
                {
                    if (!m_sellSelectCells.Contains(cell))
                        m_sellSelectCells.Add(cell);
                    return true;
                }
            }
        }

        return false;
    }

    public void UnselectCell(EAAnimal animal)
    {
        for (int i = 0; i < m_sellSelectCells.Count; ++i)
        {
            if (m_sellSelectCells[i].Animal.Key == animal.Key)
            {
                m_sellSelectCells[i].Unselect();
                m_sellSelectCells.Remove(m_sellSelectCells[i]);
                // Steps back after the removal so the entry that shifts into this index isn't
                // skipped; every entry with a matching Key is removed.
                --i;
            }
        }
    }

    public void CloseTotalSellUI()
    {
        m_touchMode = TouchMode.Select;

        for (int i = 0; i < m_sellSelectCells.Count; ++i)
        {
            m_sellSelectCells[i].Unselect();
        }

        m_sellSelectCells.Clear();

        if (m_selectCell)
        {
            // Restores the highlight that entering Sell mode removed, since m_selectCell was kept.
            m_selectCell.Select();
        }
    }

    public void SellSelectCells()
    {
        m_touchMode = TouchMode.Select;

        for (int i = 0; i < m_sellSelectCells.Count; ++i)
        {
            m_sellSelectCells[i].Unselect();

            // Every collected animal is sold, but only the last sale gets the callback that clears
            // the selection and refreshes. With an empty list nothing is sold and no refresh
            // happens.
            if (i == m_sellSelectCells.Count - 1)
            {
                EAUser.Instance.SellAnimal(m_sellSelectCells[i].Animal, delegate
                {
                    m_selectCell = null;
                    SelectAnimal = null;

                    Refresh();
                }, true);
            }
            else
            {
                EAUser.Instance.SellAnimal(m_sellSelectCells[i].Animal, null, true);
            }
        }

        m_sellSelectCells.Clear();
    }

    public void onClickRepresentativeAnimalButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone");

        // Nothing is equipped when no animal is selected or it is already the representative. The
        // tutorial steps at the end run in either case.
        if (SelectAnimal != null
            && SelectAnimal != EAUser.Instance.RepresentativeAnimal)
        {
            EAUser.Instance.EquipAnimal(SelectAnimal);

            EALobbyUI.Instance.Refresh();

            if (m_stampSpine)
            {
                m_stampSpine.gameObject.SetActive(true);
                m_stampSpine.Initialize(true);
                m_stampSpine.state.SetAnimation(0, "animation", false);

                // The stamp's sorting order is computed on its first use and cached in
                // m_stampMesh, and later clicks reuse it.
                if (null == m_stampMesh)
                {
                    m_stampMesh = m_stampSpine.GetComponent<MeshRenderer>();
                    if (m_stampMesh)
                        m_stampMesh.sortingOrder = defaultDrawOrder + 10 * (popupStack.Count - 1) + 2;
                }

                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "stamp");
            }

            if (m_representativeCell)
            {
                m_representativeCell.Unrepresentative();
            }

            if (m_selectCell)
            {
                m_selectCell.Representative();
            }

            // Moves the representative marker from the old cell to the selected one.
            m_representativeCell = m_selectCell;
        }

        EAUser.Instance.completeTutorial();
        EAUser.Instance.nextTutorial();
    }

    public void onClickDetailInfoButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_powerstone");

        if (SelectAnimal != null)
        {
            EAAnimalEnchantPopupData data = new EAAnimalEnchantPopupData(SelectAnimal, this);
            ShowPopup(PopupType.EAAnimalEnchantPopup, data, null, null);
        }
    }

    public void onClickSellButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (SelectAnimal != null)
        {
            EAAnimalSellPopupData data = new EAAnimalSellPopupData(LangPack.Get("SellAnimalTitle"), SelectAnimal.Price);
            // The confirm callback reads SelectAnimal when it runs, not when the popup opened.
            // After the sale it clears the selection and refreshes.
            ShowPopup(PopupType.EAAnimalSellPopup, data, delegate
            {
                EAUser.Instance.SellAnimal(SelectAnimal, delegate
                {
                    m_selectCell = null;
                    SelectAnimal = null;

                    Refresh();
                }, true);
            }, null);
        }
    }

    public void onClickTotalSell()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Entering Sell mode again is ignored, so a multi-selection in progress isn't cleared.
        if (m_touchMode != TouchMode.Sell)
        {
            m_touchMode = TouchMode.Sell;

            m_sellSelectCells.Clear();

            if (m_selectCell)
            {
                // Only the highlight is removed; m_selectCell and SelectAnimal stay set.
                m_selectCell.Unselect();
            }

            if (m_totalSellUI)
            {
                m_totalSellUI.Show();
            }
        }
    }

    public void onClickBossDeck()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (m_touchMode != TouchMode.Team)
        {
            m_touchMode = TouchMode.Team;

            m_sellSelectCells.Clear();

            if (m_selectCell)
            {
                m_selectCell.Unselect();
            }

            if (m_selectBossDeckUI)
            {
                m_selectBossDeckUI.Show();
            }

            // The grid is refreshed after the switch so its cells are redrawn while Team mode is
            // active.
            if (m_grid)
            {
                m_grid.Refresh(-1);
            }
        }
    }
}
