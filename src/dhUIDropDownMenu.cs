/*
 * Drives a drop-down list. The header button calls ToggleVisible to open or close the content box.
 * A picked item calls selectButton, which stores the index, puts the item's title on the header
 * and then invokes the registered callback. ShowUI and Hide each play a click sound and turn the
 * header's icon to match the new status.
 */
using System;
using UnityEngine;

public class dhUIDropDownMenu : MonoBehaviour
{
    public delegate void dhUIDropDownDelegate(int index);

    public enum Status { Show, Hide };

    /// <summary>
    /// When true, the header button is deactivated while the list is open and comes back when the
    /// list closes.
    /// </summary>
    public bool m_isHidingMoreButton = true;
    public GameObject m_moreButton;
    public GameObject m_contentBox;

    public dhUIDropDownMenuItem[] m_items;
    public dhUIDropDownMenuMoreItem m_moreOriginButton;

    private int m_selectIndex = 0;
    /// <summary>
    /// Starts as Hide, so the first ToggleVisible opens the list.
    /// </summary>
    private Status m_status = Status.Hide;
    private dhUIDropDownDelegate m_selectCallback;

    #region getter setter

    public int SelectIndex
    {
        get { return m_selectIndex; }
        protected set { m_selectIndex = value; }
    }

    #endregion

    public void setSelectCallback(dhUIDropDownDelegate callback)
    {
        m_selectCallback = callback;
    }

    private void Start()
    {
        // Replaces any inspector value with the component on m_moreButton, which is null if that
        // object has none.
        if (m_moreButton)
        {
            m_moreOriginButton = m_moreButton.GetComponent<dhUIDropDownMenuMoreItem>();
        }
    }

    public void ShowUI()
    {
		SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main", false);

        foreach (dhUIDropDownMenuItem item in m_items)
        {
            if (item)
            {
                // Only the item whose Index equals SelectIndex shows its check mark; every other
                // item is cleared.
                item.Show((item.Index == SelectIndex));
            }
        }

        setVisible(true);

        m_status = Status.Show;

        if (m_moreOriginButton)
        {
            m_moreOriginButton.rotationIcon(m_status);
        }
    }

    public void Hide()
    {
		SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main", false);

        setVisible(false);
        m_status = Status.Hide;

        if (m_moreOriginButton)
        {
            m_moreOriginButton.rotationIcon(m_status);
        }
    }

    public void ToggleVisible()
    {
        if (m_status == Status.Hide)
        {
            ShowUI();
        }
        else
        {
            Hide();
        }
    }

    public void setVisible(bool visible)
    {
        if (m_isHidingMoreButton && m_moreButton)
        {
            m_moreButton.SetActive(!visible);
        }

        if (m_contentBox)
        {
            m_contentBox.SetActive(visible);
        }
    }

    public void setSelectString(string s)
    {
        if (m_moreOriginButton)
        {
            m_moreOriginButton.setTitle(s);
        }
    }

    /// <summary>
    /// Does not close the list itself; the item calls Hide afterwards, so the callback runs while
    /// the list is still open.
    /// </summary>
    public void selectButton(int index, string title)
    {
        m_selectIndex = index;
        setSelectString(title);

        if (m_selectCallback != null)
        {
            m_selectCallback(index);
        }
    }
}
