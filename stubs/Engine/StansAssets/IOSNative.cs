// Stand-in for Stan's Assets iOS Native iCloud key-value store (iCloudManager, iCloudData), kept in icloud.json
// in the data folder, and its native pop-up (IOSNativePopUpManager), printed as a line.
using System;
using System.Collections.Generic;
using SA.Common;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class iCloudManager : Singleton<iCloudManager>
{
	const string FileName = "icloud.json";

	public static event Action<Result> OnCloudInitAction;
	public static event Action<iCloudData> OnCloudDataReceivedAction;

	public void setString(string key, string value)
	{
		Dictionary<string, object> d = DataFile.Load(FileName);
		d[key] = value;
		DataFile.Save(FileName, d);
	}

	public void requestDataForKey(string key)
	{
		object value;
		DataFile.Load(FileName).TryGetValue(key, out value);
		if (OnCloudDataReceivedAction != null) OnCloudDataReceivedAction(new iCloudData { stringValue = value as string });
	}
}

public class iCloudData
{
	public string stringValue { get; set; }
	public bool IsEmpty { get { return stringValue == null; } }
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message) { EnginePlayer.Log("[" + title + "] " + message); }
}
