/*
 * Looks up values by key in the wrapped dictionary and converts them to the type the caller asks
 * for. Get returns the raw stored object. The two GetValue overloads add conversion: numbers may
 * be stored as int, long, float or double, and they are converted to the requested numeric type or
 * formatted as text. Both overloads use the same conversion steps. They differ only in what they
 * return when the key is missing or the value does not fit: default(T), or the caller's default.
 */
using System;

public partial class JSONObject
{
	/// <summary>
	/// Value반환.
	/// </summary>
	/// <returns>The <see cref="System.Object"/>.</returns>
	/// <param name="name">Name.</param>
	public object Get (string name)
	{
		// mData is null when the string constructor's deserialized result was not a dictionary,
		// since the `as` cast gives null; a missing key and a stored JSON null both return null
		// here.
		if (mData == null || !mData.ContainsKey (name)) {
			return null;
		}

		return mData [name];
	}

	private T GetValue <T> (string name)
	{
		object value = Get (name);

		if (value == null) {
			// A missing key or a JSON null gives 0, false or null, depending on T.
			return default(T);
		}

		// For an array T, an empty stored array is replaced by a new zero-length array of T's
		// element type, so the cast to T succeeds whatever element type was stored.
		if (typeof (Array).IsAssignableFrom (typeof (T))) {
			if (((Array)value).Length <= 0) {
				// 빈 배열 체크 (http://forum.unity3d.com/threads/collections-contains-empty-array-when-deserializing.128612/)
				return (T)(object)new System.Collections.ArrayList ().ToArray (typeof(T).GetElementType ());
			}
		}

		// Example: stored long 42 with T int goes through Convert.ToInt32 and gives 42; stored
		// double 3.7 with T int gives 4, because Convert rounds rather than truncates.
		if (value is float || value is double || value is int || value is long) {
			if (typeof (T) == typeof (int) || typeof (T) == typeof (long)) {
				if (value is T) {
					return (T)value;
				} else if (typeof (T) == typeof (int)) {
					return (T)(object)Convert.ToInt32 (value);
				} else if (typeof (T) == typeof (long)) {
					return (T)(object)Convert.ToInt64 (value);
				}
			} else if (typeof (T) == typeof (float) || typeof (T) == typeof (double)) {
				if (value is T) {
					return (T)value;
				} else if (typeof (T) == typeof (float)) {
					return (T)(object)Convert.ToSingle (value);
				} else if (typeof (T) == typeof (double)) {
					return (T)(object)Convert.ToDouble (value);
				}
			} else if (typeof (T) == typeof (string)) {
				// Invariant culture keeps the decimal point, so 1.5 becomes "1.5" on every device
				// locale.
				return (T)(object)string.Format (System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
			}
		} else if (value is T) {
			return (T)value;
		}

		// This is reached by a number requested as a non-numeric, non-string type, or a stored
		// value of another type, such as a string for T int.
		return default(T);
	}

	private T GetValue <T> (string name, T defaultValue)
	{
		object value = Get (name);

		if (value == null) {
			return defaultValue;
		}

		if (typeof (Array).IsAssignableFrom (typeof (T))) {
			if (((Array)value).Length <= 0) {
				// 빈 배열 체크 (http://forum.unity3d.com/threads/collections-contains-empty-array-when-deserializing.128612/)
				return (T)(object)new System.Collections.ArrayList ().ToArray (typeof(T).GetElementType ());
			}
		}

		if (value is float || value is double || value is int || value is long) {
			if (typeof (T) == typeof (int) || typeof (T) == typeof (long)) {
				if (value is T) {
					return (T)value;
				} else if (typeof (T) == typeof (int)) {
					return (T)(object)Convert.ToInt32 (value);
				} else if (typeof (T) == typeof (long)) {
					return (T)(object)Convert.ToInt64 (value);
				}
			} else if (typeof (T) == typeof (float) || typeof (T) == typeof (double)) {
				if (value is T) {
					return (T)value;
				} else if (typeof (T) == typeof (float)) {
					return (T)(object)Convert.ToSingle (value);
				} else if (typeof (T) == typeof (double)) {
					return (T)(object)Convert.ToDouble (value);
				}
			} else if (typeof (T) == typeof (string)) {
				return (T)(object)string.Format (System.Globalization.CultureInfo.InvariantCulture, "{0}", value);
			}
		} else if (value is T) {
			return (T)value;
		}

		return defaultValue;
	}
}
