// Stand-in for UnityEngine.Application (an Android device; folders under EnginePlayer.DataDir; OpenURL prints a
// line; Quit ends the player) and UnityEngine.SceneManagement.SceneManager (scene loads by name).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android }
	public enum SystemLanguage { Chinese, English, Japanese, Korean, ChineseSimplified, ChineseTraditional }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }

		static string Folder(string name)
		{
			string dir = Path.Combine(EnginePlayer.DataDir, name);
			Directory.CreateDirectory(dir);
			return dir;
		}
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("app"); } }

		public static void LoadLevel(string name) { EnginePlayer.LoadScene(name); }
		public static void UnloadLevel(string name) { }
		public static void OpenURL(string url) { EnginePlayer.Log("[open url] " + url); }
		public static void Quit() { EnginePlayer.ApplicationQuit(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = EnginePlayer.SceneName }; }
	}
}
