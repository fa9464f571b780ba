/*
 * Runs a bulk-sell tray. Show resets the total, disables the sell button and plays the open
 * animation. PushCell copies a chosen fruit into a new scroll grid item and adds its price;
 * RemoveCell deletes the matching copy and subtracts it. Sell opens a confirmation whose accept
 * callback hides the tray, destroys the copies and asks the owning popup to sell. Cancel does the
 * same but asks the popup to close the tray.
 */
using UnityEngine;
using System.Collections.Generic;

public class EAFruitItemInventoryTotalSellUI : MonoBehaviour 
{
    private Transform m_cacheTransform;
    private GameObject m_cacheGameObject;

    public new Transform    cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
                m_cacheTransform = transform;

            return m_cacheTransform;
        }
        protected set { m_cacheTransform = value; }
    }

    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
                m_cacheGameObject = gameObject;

            return m_cacheGameObject;
        }
        protected set { m_cacheGameObject = value; }
    }

    public EAFruitItemInventoryPopup m_popup;
    public dhLabelRolling m_valueLabelRolling;
    public ScrollViewGrid m_scrollViewGrid;
    public TweenScale m_tweenScale;
    public Spine.Unity.SkeletonAnimation m_buttonSpine;
    public BoxCollider2D m_sellButtonCollider;

    /// <summary>
    /// Running total of pushed prices; the sell collider is enabled only while it is nonzero.
    /// </summary>
    private int m_price;
    /// <summary>
    /// Only the grid items this class instantiated, not the caller's cells.
    /// </summary>
    private List<EAFruitItemInventoryCell> m_cells = new List<EAFruitItemInventoryCell>();

    public void Show()
    {
        m_price = 0;


        if (m_sellButtonCollider)
            m_sellButtonCollider.enabled = false;

        if (m_valueLabelRolling)
            m_valueLabelRolling.InitValue(0, 0);

        removeAllCells();
        _showAnimation();
    }

    /// <summary>
    /// Destroys every copy at once and empties the list; the total is left alone, and Show resets
    /// it.
    /// </summary>
    void removeAllCells()
    {
        for (int i = 0; i < m_cells.Count; i++)
            DestroyImmediate(m_cells[i].cacheGameObject);

        m_cells.Clear();
    }

    /// <summary>
    /// Adds a signed amount, rolls the label from 0 to the new total and enables selling only for a
    /// nonzero total. Pushing 100 then 50 and removing the 100 leaves 50 with the button on.
    /// </summary>
    void addPrice(int price)
    {
        m_price += price;

        if (m_valueLabelRolling)
            m_valueLabelRolling.MoveToTime(0, m_price);

        if (m_sellButtonCollider)
            m_sellButtonCollider.enabled = 0 == m_price ? false : true;

    }

    void _showAnimation()
    {
        cacheGameObject.SetActive(true);

        


        if (m_buttonSpine)
        {
            // Initialize(true) rebuilds the skeleton so the newly set initialSkinName takes
            // effect.
            m_buttonSpine.initialSkinName = "on";

            m_buttonSpine.Initialize(true);
            m_buttonSpine.state.SetAnimation(0, "animation", true);
        }

        if (m_tweenScale)
        {
            // Scale starts at zero so the tray grows from nothing to full size.
            cacheTransform.localScale = Vector3.zero;
            m_tweenScale.from = Vector3.zero;
            m_tweenScale.to = Vector3.one;
            m_tweenScale.PlayForward();
        }
    }

    void _hideAnimation()
    {
        if (m_buttonSpine)
        {
            m_buttonSpine.initialSkinName = "off";

            m_buttonSpine.Initialize(true);
            m_buttonSpine.state.SetAnimation(0, "animation", true);
        }

        if (m_tweenScale)
        {
            // The same tween is reused with from and to swapped, shrinking the tray to zero; the
            // object stays active.
            cacheTransform.localScale = Vector3.one;
            m_tweenScale.from = Vector3.one;
            m_tweenScale.to = Vector3.zero;
            m_tweenScale.PlayForward();
        }
    }

    /// <summary>
    /// Copies each fruit into a new grid item like PushCell, but leaves the total unchanged.
    /// </summary>
    public void SetList(List<EAFruitItemInventoryCell> list)
    {
        if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Clones the grid's template item and parents it under the grid at unit scale
                // before showing the fruit.
                GameObject temp = Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);

                temp.transform.parent = m_scrollViewGrid.transform;
                temp.transform.localScale = Vector3.one;
                EAFruitItemInventoryCell cell = temp.GetComponent<EAFruitItemInventoryCell>();

                cell.Show(null, list[i].fruitItem);

                m_cells.Add(cell);
            }

            m_scrollViewGrid.reposition();
        }
    }

    public void PushCell(EAFruitItemInventoryCell cell)
    {
        // A null cell or a grid without a template does nothing, price included.
        if (null != m_scrollViewGrid && null != m_scrollViewGrid.scrollViewItem && null != cell)
        {
            GameObject temp = Instantiate(m_scrollViewGrid.scrollViewItem.gameObject);

            temp.transform.parent = m_scrollViewGrid.transform;
            temp.transform.localScale = Vector3.one;
            EAFruitItemInventoryCell item = temp.GetComponent<EAFruitItemInventoryCell>();

            item.Show(null, cell.fruitItem);

            m_cells.Add(item );

            m_scrollViewGrid.reposition();

            addPrice(cell.fruitItem.Price);

         }
    }

    public void RemoveCell(EAFruitItemInventoryCell cell)
    {
        for (int i = 0; i < m_cells.Count; i++)
        {
            // Matches by fruit item reference, handles only the first match, and subtracts its
            // price before destroying it.
            if (m_cells[i].fruitItem == cell.fruitItem)
            {
                EAFruitItemInventoryCell temp = m_cells[i];

                addPrice(-temp.fruitItem.Price);


                m_cells.Remove(temp);
                DestroyImmediate(temp.cacheGameObject);

                if (m_scrollViewGrid)
                    m_scrollViewGrid.reposition();


                break;
            }
        }
    }

    public void onClickSell()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // The confirmation uses m_price as it stands when the button is pressed.
        EAAnimalSellPopupData data = new EAAnimalSellPopupData(LangPack.Get("SellFruitTitle"), m_price);

        PopupUI.ShowPopup(PopupType.EAAnimalSellPopup, data,
            () =>{


                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy");


                // Runs only on confirmation; the decline callback passed is null.
                _hideAnimation();
                removeAllCells();

                if (m_popup)
                    m_popup.SellSelectCells();
            },
            null);
    }

    public void onClickCancel()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");


        _hideAnimation();
        removeAllCells();

        if (m_popup)
            m_popup.CloseTotalSellUI();
    }
}
