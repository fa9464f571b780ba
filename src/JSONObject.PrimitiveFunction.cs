using System;
using System.Collections.Generic;

public partial class JSONObject
{
	/// <summary>
	/// Boolean값으로 반환.
	/// </summary>
	/// <returns><c>true</c>, if boolean was gotten, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool GetBoolean (string name)
	{
		return GetValue <bool> (name);
	}

	/// <summary>
	/// Boolean값으로 반환.
	/// </summary>
	/// <returns><c>true</c>, if boolean was gotten, <c>false</c> otherwise.</returns>
	/// <param name="name">Name.</param>
	public bool GetBoolean (string name, bool defaultValue)
	{
		return GetValue <bool> (name, defaultValue);
	}

	/// <summary>
	/// Double값으로 반환.
	/// </summary>
	/// <returns>The double.</returns>
	/// <param name="name">Name.</param>
	public double GetDouble (string name)
	{
		return GetValue <double> (name);
	}

	/// <summary>
	/// Float값으로 반환.
	/// </summary>
	/// <returns>The float.</returns>
	/// <param name="name">Name.</param>
	public float GetFloat (string name)
	{
		return GetValue <float> (name);
	}

	public float GetFloat(string name, float defaultValue) {
        return GetValue<float>(name, defaultValue);
	}

	/// <summary>
	/// Int값으로 반환.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="name">Name.</param>
	public int GetInt (string name)
	{
		return GetValue<int> (name);
	}

    public int GetInt(string name, int defaultValue) {
        return GetValue<int>(name, defaultValue);
    }

    /// <summary>
    /// Long값으로 반환.
    /// </summary>
    /// <returns>The long.</returns>
    /// <param name="name">Name.</param>
    public long GetLong (string name)
	{
		object value = Get (name);
		if (!(value is int || value is long)) {
			return 0;
		}

		return Convert.ToInt64 (value);
	}

	/// <summary>
	/// 문자열로 반환.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="name">Name.</param>
	public string GetString (string name)
	{
		return GetValue <string> (name);
	}

    public string GetString(string name, string defaultValue) {
        return GetValue<string>(name, defaultValue);
    }

	/// <summary>
	/// DateTime로 반환.
	/// </summary>
	/// <returns>The string.</returns>
	/// <param name="name">Name.</param>
	public DateTime GetDateTime (string name)
	{
		return GetValue <DateTime> (name);
	}

    public DateTime GetDateTime(string name, DateTime defaultValue) {
        return GetValue<DateTime>(name, defaultValue);
    }

	/// <summary>
	/// JSONObject로 반환.
	/// </summary>
	/// <returns>The JS.</returns>
	/// <param name="name">Name.</param>
	public JSONObject GetJSONObject (string name)
	{
		Dictionary<string, object> jsonObject = GetValue <Dictionary<string, object>> (name);
		if (jsonObject == null) {
			return null;
		}

		return new JSONObject (jsonObject);
	}
}
