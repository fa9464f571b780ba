// Stand-in for the device: UnityEngine's SystemInfo, NetworkReachability and the Android bridge
// (AndroidJavaClass / AndroidJavaObject). The device id is a GUID made once and kept in the data folder; the
// bridge answers only the calls the game makes (Settings.Secure ANDROID_ID through the activity's content resolver).
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(EnginePlayer.DataDir, "device-id.txt");
				if (File.Exists(path)) return File.ReadAllText(path).Trim();
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(path, id);
				return id;
			}
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }

		public T Call<T>(string method, params object[] args)
		{
			if (className == "android.app.Activity" && method == "getContentResolver")
				return (T)(object)new AndroidJavaObject("android.content.ContentResolver");
			throw Unknown(method);
		}

		protected Exception Unknown(string member) { return new NotSupportedException("Android stand-in has no " + className + "." + member); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string field)
		{
			if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity")
				return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw Unknown(field);
		}

		public T CallStatic<T>(string method, params object[] args)
		{
			if (className == "android.provider.Settings$Secure" && method == "getString" && args.Length == 2 && (string)args[1] == "android_id")
				return (T)(object)SystemInfo.deviceUniqueIdentifier.Substring(0, 16);
			throw Unknown(method);
		}
	}
}
