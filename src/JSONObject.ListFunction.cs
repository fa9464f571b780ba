using System;
using System.Collections.Generic;

public partial class JSONObject
{
	private List<T> GetList <T> (string name)
	{
		List<object> list = GetValue<List<object>> (name);

		if (list != null) {
			List<T> result = new List<T> ();
			foreach (object item in list) {
                // Note: 타입 체크 순서 유의. GetValue 처럼 처리할 수 없음.
				if (item is int || item is long) {
					if (item is T) {
						result.Add ((T)item);
					} else if (typeof (T) == typeof (int)) {
						result.Add ((T)(object)Convert.ToInt32 (item));
					} else if (typeof (T) == typeof (long)) {
						result.Add ((T)(object)Convert.ToInt64 (item));
					}
				} else if (item is float || item is double) {
					if (item is T) {
						result.Add ((T)item);
					} else if (typeof (T) == typeof (float)) {
						result.Add ((T)(object)Convert.ToSingle (item));
					} else if (typeof (T) == typeof (double)) {
						result.Add ((T)(object)Convert.ToDouble (item));
					}
				} else if (item is T) {
					result.Add ((T)item);
				}
			}

			return result;
		}

		return null;
	}

	/// <summary>
	/// JSONObject List로 반환.
	/// </summary>
	/// <returns>The JS ON list.</returns>
	/// <param name="name">Name.</param>
	public List<JSONObject> GetJSONList (string name)
	{
		List<Dictionary<string, object>> list = GetList<Dictionary<string, object>> (name);
		if (list == null) {
			return null;
		}

		List<JSONObject> items = new List<JSONObject> ();
		for (int i = 0; i < list.Count; ++i) {
			items.Add (new JSONObject (list [i]));
		}

		return items;
	}

	/// <summary>
	/// bool List로 반환.
	/// </summary>
	/// <returns>The boolean list.</returns>
	/// <param name="name">Name.</param>
	public List<bool> GetBooleanList (string name)
	{
		return GetList<bool> (name);
	}

	/// <summary>
	/// double List로 반환.
	/// </summary>
	/// <returns>The double list.</returns>
	/// <param name="name">Name.</param>
	public List<double> GetDoubleList (string name)
	{
		return GetList<double> (name);
	}

	/// <summary>
	/// int List로 반환.
	/// </summary>
	/// <returns>The int list.</returns>
	/// <param name="name">Name.</param>
	public List<int> GetIntList (string name)
	{
		return GetList<int> (name);
	}

	/// <summary>
	/// long List로 반환.
	/// </summary>
	/// <returns>The long list.</returns>
	/// <param name="name">Name.</param>
	public List<long> GetLongList (string name)
	{
		return GetList<long> (name);
	}

	/// <summary>
	/// string List로 반환.
	/// </summary>
	/// <returns>The string list.</returns>
	/// <param name="name">Name.</param>
	public List<string> GetStringList (string name)
	{
		return GetList<string> (name);
	}
}
