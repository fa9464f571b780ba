/*
 * One entry in the drop-down list. Show toggles its check icon. A click sends Index and the label
 * text to the owning menu and then closes the menu.
 */
using UnityEngine;

public class dhUIDropDownMenuItem : MonoBehaviour
{
    public int Index = 0;
    public UISprite m_checkIconSprite;
    public UILabel m_titleLabel;
    public dhUIDropDownMenu m_dhUIDropDownMenu;

    private bool m_isSelected = false;

    public bool IsSelected { get { return m_isSelected; } }

    public virtual void Show(bool selected)
    {
        m_isSelected = selected;

        if (m_checkIconSprite)
        {
            m_checkIconSprite.gameObject.SetActive(selected);
        }
    }

    public void onClickButton()
    {
        if (m_dhUIDropDownMenu)
        {
            // An item without a label reports an empty title.
            m_dhUIDropDownMenu.selectButton(Index, (null == m_titleLabel ? string.Empty : m_titleLabel.text));
            m_dhUIDropDownMenu.Hide();
        }
    }
}
