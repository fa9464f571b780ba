/*
 * Builds a single-choice group: each CheckBoxItem reports clicks to its CheckBoxTools, which
 * selects that item and unselects every other one. Items flagged isStartCheck act as if clicked
 * when they start.
 */
using UnityEngine;


public class CheckBoxItem : MonoBehaviour 
{
    public GameObject m_selectGameObject;

    public CheckBoxTools m_checkBoxTools;
    public int Index = -1;

    public bool isCheck = false;

    public bool isStartCheck = false;

	void Start()
	{
		if (isStartCheck)
		{
			onClickButton();
		}
	}

    /// <summary>
    /// Does nothing when already checked, so repeated calls leave the marker object alone.
    /// </summary>
    public void Select()
    {
        if (isCheck) return;

        isCheck = !isCheck;

        if (m_selectGameObject)
        {
            m_selectGameObject.SetActive(true);
        }
    }

    public void Unselect()
    {
        if (isCheck == false) return;

        isCheck = !isCheck;

        if (m_selectGameObject)
        {
            m_selectGameObject.SetActive(false);
        }

    }

    public void onClickButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (m_checkBoxTools)
        {
            m_checkBoxTools.onSelect(this);
        }
    }

}

public class CheckBoxTools : MonoBehaviour 
{
    public CheckBoxItem[] m_checkBoxItems;
    private CheckBoxItem m_selectItem;

    /// <summary>
    /// Each item's Index is its position in m_checkBoxItems; items keep -1 until this runs.
    /// </summary>
    void Start()
    {
        for (int index = 0; index < m_checkBoxItems.Length; ++index)
        {
            m_checkBoxItems[index].Index = index;
        }
    }

    public int GetIndex
    {
        get
        {
            // With nothing selected this returns 0, the same value as the first item.
            if (m_selectItem)
            {
                return m_selectItem.Index;
            }

            return 0;
        }
    }

    public void onSelect(CheckBoxItem item)
    {
        // Clicking the already selected item changes nothing.
        if (m_selectItem == item) return;

        m_selectItem = item;

        for (int index = 0; index < m_checkBoxItems.Length; ++index)
        {
            if (m_checkBoxItems[index] == item)
            {
                m_checkBoxItems[index].Select();
            }
            else
            {
                m_checkBoxItems[index].Unselect();
            }
        }
    }
}
