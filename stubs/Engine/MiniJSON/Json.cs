// Stand-in for the MiniJSON library (MiniJSON.Json): a real JSON reader/writer. Deserialize gives
// Dictionary<string,object>, List<object>, string, long, double, bool or null (null for malformed text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				int i = 0;
				object v = ReadValue(json, ref i);
				SkipWhite(json, ref i);
				return i == json.Length ? v : null;
			}
			catch (FormatException) { return null; }
			catch (IndexOutOfRangeException) { return null; }
			catch (ArgumentException) { return null; }
		}

		static void SkipWhite(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static object ReadValue(string s, ref int i)
		{
			SkipWhite(s, ref i);
			char c = s[i];
			if (c == '{')
			{
				var d = new Dictionary<string, object>();
				i++;
				SkipWhite(s, ref i);
				if (s[i] == '}') { i++; return d; }
				while (true)
				{
					SkipWhite(s, ref i);
					if (s[i] != '"') throw new FormatException();
					string key = ReadString(s, ref i);
					SkipWhite(s, ref i);
					if (s[i++] != ':') throw new FormatException();
					d[key] = ReadValue(s, ref i);
					SkipWhite(s, ref i);
					char n = s[i++];
					if (n == '}') return d;
					if (n != ',') throw new FormatException();
				}
			}
			if (c == '[')
			{
				var l = new List<object>();
				i++;
				SkipWhite(s, ref i);
				if (s[i] == ']') { i++; return l; }
				while (true)
				{
					l.Add(ReadValue(s, ref i));
					SkipWhite(s, ref i);
					char n = s[i++];
					if (n == ']') return l;
					if (n != ',') throw new FormatException();
				}
			}
			if (c == '"') return ReadString(s, ref i);
			if (Word(s, ref i, "true")) return true;
			if (Word(s, ref i, "false")) return false;
			if (Word(s, ref i, "null")) return null;
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			string num = s.Substring(start, i - start);
			long lv;
			if (num.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(num, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lv)) return lv;
			return double.Parse(num, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static bool Word(string s, ref int i, string w)
		{
			if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
			i += w.Length;
			return true;
		}

		static string ReadString(string s, ref int i)
		{
			var sb = new StringBuilder();
			i++;
			while (true)
			{
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				char e = s[i++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(e); break;
				}
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			CultureInfo ic = CultureInfo.InvariantCulture;
			if (v == null) sb.Append("null");
			else if (v is string) WriteString(sb, (string)v);
			else if (v is bool) sb.Append((bool)v ? "true" : "false");
			else if (v is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in (IDictionary)v)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, e.Key.ToString());
					sb.Append(':');
					Write(sb, e.Value);
				}
				sb.Append('}');
			}
			else if (v is IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object e in (IEnumerable)v)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, e);
				}
				sb.Append(']');
			}
			else if (v is char || v is Enum) WriteString(sb, v.ToString());
			else if (v is float) sb.Append(((float)v).ToString("R", ic));
			else if (v is double) sb.Append(((double)v).ToString("R", ic));
			else if (v is IConvertible) sb.Append(Convert.ToString(v, ic));
			else WriteString(sb, v.ToString());
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
