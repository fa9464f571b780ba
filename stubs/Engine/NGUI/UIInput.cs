// Stand-in for NGUI's UIInput: keeps the typed value and shows it (or the default text when empty) on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	string mValue = "";
	string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; UpdateLabel(); }
	}

	public string defaultText
	{
		set { mDefaultText = value; UpdateLabel(); }
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}
}
