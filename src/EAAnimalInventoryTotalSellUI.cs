/*
 * Runs the bulk-sell panel of the animal inventory: selected animals are cloned into its own grid,
 * their prices are summed into a rolling label, and the sell button is enabled only while the
 * total is nonzero. Show resets and opens the panel, SetList and PushCell add copies, and
 * RemoveCell drops one. Sell or cancel hides the panel, destroys the copies and hands control back
 * to the owning popup.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine.Unity;

public class EAAnimalInventoryTotalSellUI : MonoBehaviour
{
    #region cache game object

    private Transform m_cacheTransform;
    public new Transform cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
            {
                m_cacheTransform = transform;
            }

            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }

    private GameObject m_cacheGameObject;
    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
            {
                m_cacheGameObject = gameObject;
            }

            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    #endregion

    public EAAnimalInventoryPopup m_popup;
    public dhLabelRolling m_valueLabelRolling;

    public ScrollViewGrid m_scrollViewGrid;
    public TweenScale m_tweenScale;
    public SkeletonAnimation m_buttonSpine;

    public BoxCollider2D m_sellButtonCollider;

    /// <summary>
    /// Running total of the listed animals' prices, changed only through addPrice.
    /// </summary>
    private int m_price = 0;

    /// <summary>
    /// Copies owned by this panel, separate from the inventory cells they were cloned for.
    /// </summary>
    private List<EAAnimalInventoryCell> m_cells = new List<EAAnimalInventoryCell>();

    public void Show()
    {
        m_price = 0;
        if (m_sellButtonCollider)
        {
            m_sellButtonCollider.enabled = false;
        }

        if (m_valueLabelRolling)
        {
            m_valueLabelRolling.InitValue(0, 0L);
        }

        // Copies left from an earlier session are destroyed so that the list and the zeroed total
        // start out matching.
        removeAllCells();

        _showAnimation();
    }

    private void removeAllCells()
    {
        for (int i = 0; i < m_cells.Count; ++i)
        {
            // DestroyImmediate removes the object at once, so a reposition or new cells in the
            // same frame do not see it.
            DestroyImmediate(m_cells[i].cacheGameObject);
        }

        m_cells.Clear();
    }

    private void addPrice( int price )
    {
        // Negative values subtract: adding 100 and 50 gives 150, removing the 100 leaves 50, and
        // removing the 50 returns to 0, which disables the sell button again.
        m_price += price;

        if (m_valueLabelRolling)
        {
            m_valueLabelRolling.MoveToTime(0, m_price);
        }

        if (m_sellButtonCollider)
        {
            m_sellButtonCollider.enabled = (m_price == 0) ? false : true;
        }
    }

    private void _showAnimation()
    {
        cacheGameObject.SetActive(true);

        if (m_buttonSpine)
        {
            // initialSkinName only applies on Initialize(true), so the skin is set first and the
            // skeleton is rebuilt before playing.
            m_buttonSpine.initialSkinName = "on";
            m_buttonSpine.Initialize(true);
            m_buttonSpine.state.SetAnimation(0, "animation", true);
        }

        if( m_tweenScale )
        {
            // Starting at zero scale keeps the panel from appearing at full size before the tween
            // begins.
            cacheTransform.localScale = Vector3.zero;

            m_tweenScale.from = Vector3.zero;
            m_tweenScale.to = Vector3.one;
            m_tweenScale.PlayForward();
        }
    }

    private void _hideAnimation()
    {
        if (m_buttonSpine)
        {
            m_buttonSpine.initialSkinName = "off";
            m_buttonSpine.Initialize(true);
            m_buttonSpine.state.SetAnimation(0, "animation", true);
        }

        if( m_tweenScale )
        {
            // The object stays active after shrinking; only Show reactivates it, and its own tween
            // restarts from zero.
            cacheTransform.localScale = Vector3.one;

            m_tweenScale.from = Vector3.one;
            m_tweenScale.to = Vector3.zero;
            m_tweenScale.PlayForward();
        }
    }

    public void SetList(List<EAAnimalInventoryCell> list)
    {
        if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                GameObject cloneCell = GameObject.Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);
                cloneCell.transform.parent = m_scrollViewGrid.transform;
                cloneCell.transform.localScale = Vector3.one;

                EAAnimalInventoryCell animalCell = cloneCell.GetComponent<EAAnimalInventoryCell>();
                // Each copy is shown for the source cell's animal, and prices are added one by
                // one, so the label moves for each item.
                animalCell.Show(null, list[i].Animal);

                m_cells.Add(animalCell);

                addPrice(list[i].Animal.Price);
            }

            // Repositions once after all copies are parented, rather than once per item.
            m_scrollViewGrid.reposition();
        }
    }

    public void PushCell( EAAnimalInventoryCell cell )
    {
        if( null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem && null != cell)
        {
            GameObject cloneCell = GameObject.Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);
            cloneCell.transform.parent = m_scrollViewGrid.transform;
            cloneCell.transform.localScale = Vector3.one;

            EAAnimalInventoryCell animalCell = cloneCell.GetComponent<EAAnimalInventoryCell>();
            animalCell.Show(null, cell.Animal);

            m_cells.Add(animalCell);

            m_scrollViewGrid.reposition();

            addPrice(cell.Animal.Price);
        }
    }

    public void RemoveCell( EAAnimalInventoryCell cell )
    {
        for( int i = 0; i < m_cells.Count; ++i )
        {
            // Matching is by animal reference and stops at the first hit, so only one copy is
            // removed per call.
            if( m_cells[i].Animal == cell.Animal )
            {
                EAAnimalInventoryCell animalCell = m_cells[i];
                addPrice(-animalCell.Animal.Price);

                m_cells.Remove(animalCell);
                DestroyImmediate(animalCell.cacheGameObject);

                if(m_scrollViewGrid)
                {
                    m_scrollViewGrid.reposition();
                }

                break;
            }
        }
    }

    #region UI Events

    public void onClickSell()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

        EAAnimalSellPopupData popupData = new EAAnimalSellPopupData(LangPack.Get("SellAnimalTitle"), m_price);
        // The sell callback runs only when the confirmation popup invokes it; the panel is hidden
        // and emptied before the owning popup performs the sale.
        PopupUI.ShowPopup(PopupType.EAAnimalSellPopup, popupData, () =>
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);

            _hideAnimation();
            removeAllCells();
            if (m_popup)
            {
                    m_popup.SellSelectCells();
            }
        });
    }

    public void onClickCancel()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);

        _hideAnimation();
        removeAllCells();
        if (m_popup)
        {
            m_popup.CloseTotalSellUI();
        }
    }

    #endregion
}
