/*
 * Header button of the drop-down list. A click opens or closes the menu. The menu calls back to
 * set the title text and to turn the icon.
 */
using UnityEngine;

public class dhUIDropDownMenuMoreItem : MonoBehaviour
{
    public dhUIDropDownMenu m_dhUIDropDownMenu;
    public UISprite m_rotationIconSprite;
    public UILabel m_titleLabel;

    public void onClickButton()
    {
        if (m_dhUIDropDownMenu)
        {
            m_dhUIDropDownMenu.ToggleVisible();
        }
    }

    public void setTitle(string s)
    {
        if (m_titleLabel)
        {
            m_titleLabel.text = s;
        }
    }

    public void rotationIcon(dhUIDropDownMenu.Status status)
    {
        if (m_rotationIconSprite)
        {
            // Writes 180 or 0 straight into the z component of the rotation quaternion, keeping x,
            // y and w; this is not an Euler angle.
            m_rotationIconSprite.transform.localRotation = new Quaternion(m_rotationIconSprite.transform.localRotation.x, m_rotationIconSprite.transform.localRotation.y, (status == dhUIDropDownMenu.Status.Show) ? 180 : 0, m_rotationIconSprite.transform.localRotation.w);
        }
    }
}
