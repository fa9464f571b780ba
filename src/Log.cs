/*
 * Writes category-tagged messages to the Unity console: info messages go out as warnings, and
 * error messages go out as errors unless a per-category PlayerPrefs switch turns them off.
 */
using UnityEngine;

public class Log
{
	public enum Category
	{
		Default,
		JSON,
		JSONCommand,
		JSONObject,
		Http,
		HttpResponse,
		Loading,
		Dialog
	}

    public static void i(Log.Category category, object message)
    {
        Debug.LogWarning("[" + category + "] " + message);
    }

    public static void i(object category, object message)
    {
        Debug.LogWarning("[" + category + "] " + message);
    }

    public static void i(object message)
    {
        Log.i(Log.Category.Default, message);
    }

    public static void e(Log.Category category, object message)
    {
        // The key is "LOG" plus the enum name, for example "LOGHttp". A missing key defaults to 1,
        // so errors print unless that key holds another value.
        if (PlayerPrefs.GetInt("LOG" + category, 1) == 1)
        {
            Debug.LogError("[" + category + "] " + message);
        }
    }

    public static void e(object message)
    {
        Log.e(Log.Category.Default, message);
    }
}
