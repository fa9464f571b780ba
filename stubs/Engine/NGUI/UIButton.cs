// Stand-in for NGUI's UIButton: runs its onClick list when the object gets OnClick while the button is enabled;
// the normal sprite and default colour go to the widget on the same object.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string normalSprite
	{
		set
		{
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public Color defaultColor
	{
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) widget.color = value;
		}
	}

	protected virtual void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}
