using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// JSON object.
/// json.org와 MiniJSON를 기반으로 작성됨.
/// </summary>
public partial class JSONObject
{
	Dictionary<string, object> mData = new Dictionary<string, object> ();

	// A cell written into the JSON as it is: a JSON number, true or false.
	static readonly Regex s_jsonLiteral = new Regex (@"^[ \t]*(-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?|true|false)[ \t]*$");

	/// <summary>
	/// Initializes a new instance of the <see cref="JSONObject"/> class.
	/// </summary>
	public JSONObject ()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="JSONObject"/> class.
	/// </summary>
	/// <param name="jsonString">Json string.</param>
	public JSONObject (string jsonString)
	{
		mData = MiniJSON.Json.Deserialize (jsonString) as Dictionary<string, object>;
	}

	public JSONObject (Dictionary<string, object> data)
	{
		mData = data;
	}

	/// <summary>
	/// CSV를 JSON으로 변환.
	/// 첫번째 라인은 헤더로 사용.
	/// </summary>
	/// <returns>The to json.</returns>
	/// <param name="value">Value.</param>
	public static string CsvToJson (string value)
	{
		if (value == null) {
			return null;
		}

		string[] lines = value.Split (new string [] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length < 2) {
			throw new Exception ("Must have header line.");
		}

		string[] fields = SplitQuotedLine (lines [0], ',');
		StringBuilder builder = new StringBuilder ();

		builder.Append ("[");
		for (int i=1; i<lines.Length; ++i) { // skip header line
			string[] cells = SplitQuotedLine (lines [i], ',');
			if (cells.Length != fields.Length) {
				throw new Exception ("Field count must match header count.");
			}

			builder.Append ("{");
			for (int j=0; j<cells.Length; ++j) {
				// key
				builder.Append (string.Format ("\"{0}\":", fields [j]));

				bool boolVal;

				if (s_jsonLiteral.IsMatch (cells [j])) {
					builder.Append (cells [j]);
				} else if (bool.TryParse (cells [j], out boolVal)) {
					builder.Append (boolVal ? "true" : "false");
				} else {
					// A quoted cell loses its quotes and its doubled quotes; quotes are then escaped as in TsvToJson
					string cell = cells [j].Length > 1 && cells [j].StartsWith ("\"") && cells [j].EndsWith ("\"") ? cells [j].Substring (1, cells [j].Length - 2).Replace ("\"\"", "\"") : cells [j];
					builder.Append (string.Format ("\"{0}\"", cell.Replace ("\\\"", "\"").Replace ("\"", "\\\"")));
				}

				if (j < cells.Length - 1) {
					builder.Append (",");
				}
			}
			builder.Append ("}");

			if (i < lines.Length - 1) {
				builder.Append (",\n");
			}
		}
		builder.AppendLine ("]");

		return builder.ToString ();
	}

	/// <summary>
	/// TSV를 JSON으로 변환.
	/// 첫번째 라인은 헤더로 사용.
	/// </summary>
	/// <returns>The to json.</returns>
	/// <param name="value">Value.</param>
	public static string TsvToJson (string value)
	{
		if (value == null) {
			return null;
		}

		string[] lines = value.Split (new string [] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		if (lines.Length < 2) {
			throw new Exception ("Must have header line.");
		}

		string[] fields = SplitQuotedLine (lines [0], '\t');
		StringBuilder builder = new StringBuilder ();

		builder.Append ("[");
		for (int i=1; i<lines.Length; ++i) { // skip header line
			string[] cells = SplitQuotedLine (lines [i], '\t');
			if (cells.Length != fields.Length) {
				throw new Exception ("Field count must match header count.");
			}

			builder.Append ("{");
			for (int j=0; j<cells.Length; ++j) {
				// key
				builder.Append (string.Format ("\"{0}\":", fields [j]));

				bool boolVal;

				if (s_jsonLiteral.IsMatch (cells [j])) {
					builder.Append (cells [j]);
				} else if (bool.TryParse (cells [j], out boolVal)) {
					builder.Append (boolVal ? "true" : "false");
				} else {
					// 문자열 내의 이중따옴표 이스케이프 문자와 이중따옴표 모두 치환
					builder.Append (string.Format ("\"{0}\"",  cells [j].Replace ("\\\"", "\"").Replace ("\"", "\\\""))); 
				}

				if (j < cells.Length - 1) {
					builder.Append (",");
				}
			}
			builder.Append ("}");

			if (i < lines.Length - 1) {
				builder.Append (",\n");
			}
		}
		builder.AppendLine ("]");

		return builder.ToString ();
	}

	public static string[] SplitQuotedLine (string value, char separator)
	{
		List<string> result = new List<string> ();

		Regex regex = new Regex (string.Format (@"(?<=^|{0})(""(?:[^""]|"""")*""|[^{0}]*)", separator));
		MatchCollection cells = regex.Matches (value);

		foreach (Match m in cells) {
			result.Add (m.Value.Replace ("\r", string.Empty));
		}

		return result.ToArray ();
	}

	/// <summary>
	/// 내부 Dictionary객체를 반환.
	/// </summary>
	/// <value>The data.</value>
	public Dictionary<string, object> Data {
		get { return mData; }
	}

	/// <summary>
	/// Json을 딕셔너리로 반환
	/// </summary>
	/// <returns>The deserialize.</returns>
	/// <param name="jsonString">Json string.</param>
	public static object Deserialize (string jsonString)
	{
		if (jsonString == null) {
			return null;
		}

		return MiniJSON.Json.Deserialize (jsonString);
	}

	/// <summary>
	/// Json객체를 문자열화.
	/// </summary>
	/// <returns>The serialize.</returns>
	/// <param name="obj">Object.</param>
	public static string Serialize (object obj)
	{
		return MiniJSON.Json.Serialize (obj);
	}

	/// <summary>
	/// String representation of an object.
	/// </summary>
	public override string ToString ()
	{
		if (mData == null) {
			return string.Empty;
		}

		return MiniJSON.Json.Serialize (mData);
	}
}
