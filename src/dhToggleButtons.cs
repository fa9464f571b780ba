/*
 * Radio-style group: Select restyles every button so that only the chosen index looks selected,
 * then reports the change. Reselecting the current index does nothing.
 */
using UnityEngine;

public class dhToggleButtons : MonoBehaviour {
	public enum Type
	{
		SpriteFileChange,
		SpriteColorChange,
		None
	}
	
	public Type type;
	
	public string[] SpriteFileName = new string[] { "btn_gray", "btn_yellow_m" };
	public dhToggleButton[] m_buttons;
	
	public delegate void ToggleChangeDelegate(int index);
	public ToggleChangeDelegate changeCallback;

	
	/// <summary>
	/// -1 means nothing is selected, so the first Select with any other index applies.
	/// </summary>
	private int m_selectIndex = -1;
	public void Select(int index)
	{
		if(m_selectIndex == index)
			return ;
		
		m_selectIndex = index;
		for(int i=0; i<m_buttons.Length; ++i) {
			_setButtonStatus(m_buttons[i], index == i);
		}
		
		if(changeCallback != null){
			changeCallback(index);
		}
	}
	private void _setButtonStatus(dhToggleButton button, bool select)
	{
		switch(type)
		{
		case Type.SpriteFileChange:
		{
			// Index 1 of SpriteFileName is the selected look and index 0 the unselected one.
			if(button.Sprite.spriteName != SpriteFileName[select?1:0])
				button.Sprite.spriteName = SpriteFileName[select?1:0];
		}
		break;
		case Type.SpriteColorChange:
		{
			// Unselected buttons get a fixed gray, which is also stored as the button's default
			// colour.
			Color color = (select)?Color.white:new Color(195f/255f, 195f/255f, 195f/255f);
			if(button.Sprite.color != color)
			{
				button.Sprite.color = color;
				button.Button.defaultColor = color;
			}
		}
		break;
		}
	}
}
