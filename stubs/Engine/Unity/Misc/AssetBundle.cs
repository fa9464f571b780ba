// Stand-in for UnityEngine's AssetBundle: bundle files cannot be read here, so a loaded bundle holds no assets.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : new AssetBundle(); }
		public Object LoadAsset(string name, System.Type type) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
