/*
 * Loads a tab-separated translation table and keeps only the current language's text, keyed by the
 * "Key" column. The first row is the header, whose column names are LangType names or "Key".
 * ParseData stores it in _Header, and Parse uses it to map each later row. The table comes either
 * from Resources (LoadLocalTable) or from a downloaded copy under temporaryCachePath/Assets
 * (LoadTable). Changing language reloads the table and broadcasts OnChangeLang so LangPackUI and
 * LangPackSpineUI components reapply text, fonts and skins. Fonts are loaded once, on the first
 * table load.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

public static class LangPack
{
	public enum LangType
	{
		KOR = 0
		,	ENG
		,	JPN
		,	CHI
		,	OutOfIndex
	}

	public enum LangCode
	{
		ko = 0
		,	en
		,	jp
		,	ch
		,	OutOfIndex
	}

    private static TextReader _reader = null;
	private static string[] _Header = null;

	/// <summary>
	/// Keys are LangType names so they match mLanguage, which is set from LangType.ToString().
	/// </summary>
	private static Dictionary<string, string> _fontNames = new Dictionary<string, string> 
	{
		{"KOR", "NanumBarunpenB"},
		{"ENG", "NanumBarunpenB"},
		{"JPN", "KosugiMaru-Regular"},
		{"CHI", "NotoSans-Bold"},
	};

	/// <summary>
	/// Format strings that receive a LangType name, for example "Lobby_Text_JPN".
	/// </summary>
	public static string[] atlasName = {"Lobby_Text_{0}", "Ingame_Text_{0}"};

	/// <summary>
	/// langType and langCode cast the same stored integer, so both enums must keep the same member
	/// order.
	/// </summary>
	public static LangType langType
	{
		get
		{
			return (LangType)PlayerPrefsManager.GetLang();
		}
	}
	public static LangCode langCode
	{
		get
		{
			return (LangCode)PlayerPrefsManager.GetLang();
		}
	}

	private static Dictionary<string, Font> mFonts = new Dictionary<string, Font>();
	public static Dictionary<string, Font> fonts { get { return mFonts; } }

	/// <summary>
	/// Reads the table from Resources only. The line counter starts at 0 so ParseData treats the
	/// first line as the header.
	/// </summary>
	public static void LoadLocalData(string name)
	{
		var a = Resources.Load(name, typeof(TextAsset)) as TextAsset;
		if (a != null)
		{
			_reader = new StringReader(a.text);
		}
		if (_reader == null)
		{
		    Debug.LogError("File not found or not readable");
		}

		var tmpCounter = 0;
        var tmpLine = _reader.ReadLine();
        while (tmpLine != null)
        {
            var tmpData = tmpLine.Split('\t');
            if (tmpData.Length == 0)
                continue;

            ParseData(tmpData, tmpCounter);
			
            tmpLine = _reader.ReadLine();
            tmpCounter++;
        }

        _reader.Dispose();
        _reader = null;
	}

	/// <summary>
	/// A downloaded copy at temporaryCachePath/Assets/name wins over the built-in Resources asset
	/// of the same name.
	/// </summary>
	public static void LoadFile(string name)
	{
		var path = new StringBuilder();
		path.Append(Application.temporaryCachePath);
		path.Append("/Assets/");
		path.Append(name);
		var fullPath = path.ToString();

		if (!File.Exists(fullPath))
		{
			var a = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			if (a != null)
			{
				_reader = new StringReader(a.text);
			}
			if (_reader == null)
			{
			    Debug.LogError("File not found or not readable");
			}
		}
		else
		{
			FileInfo fi = new FileInfo(fullPath);
			if (fi != null)
			{
				if (fi.Exists)
				{
					_reader = fi.OpenText();
				}
			}
		}

		var tmpCounter = 0;
        var tmpLine = _reader.ReadLine();
        while (tmpLine != null)
        {
            var tmpData = tmpLine.Split('\t');
            if (tmpData.Length == 0)
                continue;

            ParseData(tmpData, tmpCounter);
			
            tmpLine = _reader.ReadLine();
            tmpCounter++;
        }

        _reader.Dispose();
        _reader = null;
	}

	public static void ChangeLangType(LangType langType)
	{
		PlayerPrefsManager.SetLangType((int)langType);
		LoadTable(true);
		UIRoot.Broadcast("OnChangeLang");
	}
	/// <summary>
	/// After toggling and reloading, it unloads the text-atlas textures of every language except
	/// the new current one, for each format in atlasName.
	/// </summary>
	public static void ChangeLangType()
	{
		PlayerPrefsManager.ToggleLang();
		LoadTable();
		UIRoot.Broadcast("OnChangeLang");

		for (var i = 0; i < atlasName.Length; ++i)
		{
			for (var e = LangType.KOR; e < LangType.OutOfIndex; ++e)
			{
				if (langType != e)
				{
					ResourcesManager.UnloadAtlasTexture(string.Format(atlasName[i], e.ToString()));
				}
			}
		}
	}

	/// <summary>
	/// lineCount 0 stores the row as the header. Later rows with an empty or null first column are
	/// skipped and return false. The first column is assumed to be the key.
	/// </summary>
	public static bool ParseData(string[] inputData, int lineCount)
	{
		if (lineCount == 0)
		{
			_Header = inputData;
			return true;
		}

		if (!VerifyKey(inputData[0]))
			return false;

		Parse(inputData);
		
		return true;	
	}
	
	public static void LoadTable(bool isLocal = false)
	{
		mLanguage = ((LangType)PlayerPrefsManager.GetLang()).ToString();
		if (isLocal) 
		{
			LoadLocalTable("EALangs");
		}
		else
		{
			LoadTable ("EALangs");
		}
	}

	public static void LoadFont()
	{
		mFonts.Clear ();
		foreach (var font in _fontNames)
		{
			var objectFont = Resources.Load(font.Value, typeof(Font)) as Font;
			if (objectFont != null)
			{
				mFonts.Add(font.Key, objectFont);
			}
		}
	}

	/// <summary>
	/// Fonts load only on the very first table load, while the dictionary is cleared and refilled
	/// on every call. _Header is reset so the next load reads its own header.
	/// </summary>
	public static void LoadLocalTable(string fileName)
	{
		if (!isLoadTable) 
		{
			LoadFont();
		}
		mDictionary.Clear();
		LoadLocalData(fileName);
		_Header = null;

		isLoadTable = true;

		if (PlayerPrefs.GetInt("LangType", -1) != -1)
		{
			mLanguage = ((LangType)PlayerPrefsManager.GetLang()).ToString();
		}
		else
		{
			var systemLangType = LangType.ENG;
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Korean:
				systemLangType = LangType.KOR;
				break;
			case SystemLanguage.English:
				systemLangType = LangType.ENG;
				break;
			case SystemLanguage.Japanese:
				systemLangType = LangType.JPN;
				break;
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Chinese:
				systemLangType = LangType.CHI;
				break;
			}
			PlayerPrefsManager.SetLangType((int)systemLangType);
			mLanguage = ((LangType)PlayerPrefsManager.GetLang()).ToString();
			// The rows were parsed under the language that was current before the system language
			// was saved, so ChangeLangType reloads the table through LoadTable(true) to fill it
			// with the new language's text.
			ChangeLangType(systemLangType);
		}
	}

	public static void LoadTable(string fileName)
	{
		if (!isLoadTable) 
		{
			LoadFont();
		}
		mDictionary.Clear();
		LoadFile(fileName);
		_Header = null;

		isLoadTable = true;
	}

	/// <summary>
	/// Each header name picks a slot: "Key" gives the key, and a language name gives that
	/// LangType's index. For the header Key, KOR, ENG and the row greeting, 안녕, Hello, slot 0 gets
	/// 안녕 and slot 1 gets Hello, and with langType ENG only Hello is stored. A literal backslash-n
	/// in the cell becomes a real newline. Rows with fewer cells than the header are dropped.
	/// </summary>
	public static void Parse(string[] inputData)
	{
		if (inputData.Length < _Header.Length) return;

		var key = string.Empty;
		var values = new string[(int)LangType.OutOfIndex];
		for (var i = 0; i < _Header.Length; ++i)
		{
			switch (_Header[i])
			{
			case "Key":
				key = inputData[i];
				break;
			default:
				var type = Util.Parse<LangType>(_Header[i]);
				values[(int)type] = inputData[i].Replace("\\n", "\n");
				break;
			}
		}

		// If a key appears more than once, the first row wins and later rows are ignored.
		if (!mDictionary.ContainsKey(key))
		{
			mDictionary.Add(key, values[(int)langType]);
		}
	}

	public static bool VerifyKey(string keyValue)
	{
		return keyValue != null && keyValue != string.Empty ? true : false;
	}

	/// <summary>
	/// Set after the first load. Assigning the dictionary property marks the table as loaded
	/// whenever the new dictionary is not null.
	/// </summary>
	public static bool isLoadTable = false;
	private static Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	public static Dictionary<string, string> dictionary
	{
		get
		{
			if (!isLoadTable) LoadTable();
			return mDictionary;
		}
		set
		{
			isLoadTable = value != null;
			mDictionary = value;
		}
	}
	private static string mLanguage = string.Empty;
	/// <summary>
	/// Loads the table on first use. A missing key returns the key itself, so untranslated text
	/// shows its key instead of failing.
	/// </summary>
	public static string Get(string key)
	{
		if (!isLoadTable) LoadTable();
		string str;
		if (mDictionary.TryGetValue(key, out str))
			return Util.GetUTF16Encoding(str);
		return key;
	}

	/// <summary>
	/// Unlike Get, this does not trigger a load, so it returns false until a table has been loaded.
	/// </summary>
	public static bool ContainsKey(string key)
	{
		return mDictionary.ContainsKey(key);
	}

	/// <summary>
	/// Looks the font up by mLanguage, which is only set by the table loaders. The result is null
	/// before a load or when that language's font asset failed to load.
	/// </summary>
	public static Font GetFont()
	{
		Font font = null;
		if (mFonts.TryGetValue(mLanguage, out font))
		{
			return font;
		}
		return font;
	}
}
