/*
 * Localises one NGUI widget from a LangPack key. A label gets its translated text and the language
 * font, while a sprite gets a sprite name or, with isChangeAtlas, a whole atlas named by the
 * translation. It reapplies on Start, on later OnEnable calls and on the OnChangeLang broadcast.
 * With isOnlyFontChange it leaves the text alone and only swaps the font and optionally uppercases
 * the text.
 */
using UnityEngine;

public class LangPackUI : MonoBehaviour 
{
	public string 	key;
	public bool 	isChangeAtlas = false;
	public UISprite labelBackGround = null;
	public bool 	isOnlyFontChange = false;
	public bool 	isChangeUpper = false;
	public Font[]   fonts;

	private bool mStarted = false;

	/// <summary>
	/// A per-widget font array, indexed by LangType, overrides LangPack's language font when it has
	/// a non-null entry for the current language.
	/// </summary>
	public Font GetFont()
	{
		if (fonts != null && fonts.Length > (int)LangPack.langType && fonts[(int)LangPack.langType] != null)
		{
			return fonts[(int)LangPack.langType];
		}
		return isChangeUpper && LangPack.fonts.ContainsKey("Title") ? LangPack.fonts["Title"] : LangPack.GetFont();
	}

	public string value
	{
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				var w = GetComponent<UIWidget>();
				var l = w as UILabel;
				var s = w as UISprite;
				if (l != null)
				{
					var input = NGUITools.FindInParents<UIInput>(l.gameObject);
					var font = GetFont();
					// A label that is the display label of a UIInput gets the text as its
					// placeholder (defaultText), so typed input is not overwritten.
					if (input != null && input.label == l)
					{
						input.defaultText = value;
					}
					else
					{
						if (isChangeUpper)
						{
							l.text = value.ToUpper();
						}
						else
						{
							l.text = value;
						}
						if (font != null)
						{
							l.trueTypeFont = font;
						}
					}
				}
				else if (s != null)
				{
					if (isChangeAtlas)
					{
						// With isChangeAtlas the translated value is an atlas name. Otherwise it
						// is a sprite name within the current atlas. Either way the sprite is
						// resized to its native pixel size.
						s.atlas = ResourcesManager.LoadAtlas(value);
					}
					else
					{
						s.spriteName = value;
					}
					s.MakePixelPerfect();
				}
			}
		}
	}

	private void OnEnable()
	{
		if (mStarted)
		{
			OnChangeLang();
		}
	}

	void Start()
	{
		mStarted = true;
		OnChangeLang();
	}

	public void OnChangeLang()
	{
		if (!isOnlyFontChange)
		{
			// If no key is set, the label's text at the first run becomes the key and is stored,
			// so later language changes look up the original key rather than the text that has
			// already been translated.
			if (string.IsNullOrEmpty(key))
			{
				var l = GetComponent<UILabel>();
				if (l != null)
				{
					key = l.text;
				}
			}
			if (!string.IsNullOrEmpty(key))
			{
				value = LangPack.Get(key);
			}
		}
		else 
		{
			var l = GetComponent<UILabel>();
			if (l != null)
			{
				var font = GetFont();
				if (font != null)
				{
					l.trueTypeFont = font;
				}

				if (isChangeUpper)
				{
					l.text = l.text.ToUpper();
				}
			}
		}
	}
}
