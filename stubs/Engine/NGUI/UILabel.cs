// Stand-in for NGUI's UILabel: keeps text and font; printedSize is estimated from the text (no glyphs here).
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	const float CharWidth = 10f, LineHeight = 20f;
	static readonly Regex Symbols = new Regex(@"\[([0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-)\]");

	public string text = "";
	public Font trueTypeFont;

	public Vector2 printedSize
	{
		get
		{
			string[] lines = Symbols.Replace(text ?? "", "").Split('\n');
			int longest = 0;
			foreach (string l in lines) if (l.Length > longest) longest = l.Length;
			return new Vector2(longest * CharWidth, lines.Length * LineHeight);
		}
	}
}
