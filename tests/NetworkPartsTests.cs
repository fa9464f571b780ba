// Parts no screen calls yet, used as a program would: HttpManager's request queue and cookie, ImageLoader's photo
// cache, AssetManager's downloads checked against the patch list's versions (the unit archive extracted), and
// encrypted downloaded tables; also EAWWW's server time while its server is out of reach.
// Requests go through the proxy setting to the server stand-in (/cookie echoes, /files/<name> serves FilesDir).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Lorneren;
using UnityEngine;
using Xunit;

public class NetworkPartsTests
{
	static void NewProcess(params Type[] types)
	{
		StandInServer.Endpoints server = TestGame.Server;
		EnginePlayer.Reset();
		foreach (Type type in types)
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				if (!field.IsLiteral && !field.IsInitOnly && !field.FieldType.IsValueType) field.SetValue(null, null);
	}

	static string Serve(string name, byte[] data)
	{
		Directory.CreateDirectory(TestGame.Server.FilesDir);
		File.WriteAllBytes(Path.Combine(TestGame.Server.FilesDir, name), data);
		return "http://cdn.example/files/" + name;
	}

	[Fact]
	public void HttpManagerRunsQueuedRequestsInTurnSendingBackTheCookie()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess();
		PlayerPrefsManager.SetCookieInfo(string.Empty);
		var answers = new List<KeyValuePair<HttpManager.HttpStatus, string>>();
		HttpManager.CallbackByte keep = (status, data) => answers.Add(new KeyValuePair<HttpManager.HttpStatus, string>(status, Encoding.UTF8.GetString(data)));
		HttpManager.Get("http://api.game.example/cookie", new Dictionary<string, string> { { "page", "2" } }, keep);
		JSON.Post("http://api.game.example/cookie", new Dictionary<string, string> { { "nickname", "kim" } }, keep);
		HttpManager.Post("http://api.game.example/cookie", Encoding.UTF8.GetBytes("{\"a\":1}"), keep);
		HttpManager.Get("http://cdn.example/files/missing.png", null, keep);
		JSON.Post("http://rewards.example/youranimal_coupon.php", new Dictionary<string, string> { { "nickname", TestGame.Unique("kim") } }, keep);
		TestGame.Until(() => answers.Count == 5, 20);

		JSONObject first = new JSONObject(answers[0].Value);
		Assert.Equal(new[] { "GET", "" }, new[] { first.GetString("method"), first.GetString("body") });
		Assert.Null(first.Get("cookie"));
		string cookie = PlayerPrefsManager.GetCookieInfo();
		Assert.StartsWith("session=", cookie);
		Assert.Equal(cookie, PlayerPrefs.GetString("Cookie"));
		JSONObject second = new JSONObject(answers[1].Value), third = new JSONObject(answers[2].Value);
		Assert.Equal(new[] { "POST", cookie, "nickname=kim" }, new[] { second.GetString("method"), second.GetString("cookie"), second.GetString("body") });
		Assert.Equal(new[] { "POST", cookie, "{\"a\":1}" }, new[] { third.GetString("method"), third.GetString("cookie"), third.GetString("body") });
		Assert.Equal(HttpManager.HttpStatus.Ok, answers[2].Key);
		Assert.Equal(HttpManager.HttpStatus.NotFound, answers[3].Key);
		Assert.Equal(1, new JSONObject(answers[4].Value).GetInt("result"));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ServerTimeIsMinValueWhileTheTimeServerCannotBeReached()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess();
		IWebProxy proxy = WebRequest.DefaultWebProxy;
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
		try { Assert.Equal(DateTime.MinValue, EAWWW.instance.GetServerTime()); }
		finally { WebRequest.DefaultWebProxy = proxy; }
		Assert.NotEqual(DateTime.MinValue, EAWWW.instance.GetServerTime());
	}

	[Fact]
	public void ImageLoaderShowsAFetchedPhotoAndReadsItBackFromTheCache()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess(typeof(ImageLoader));
		Texture2D picture = new Texture2D(3, 2);
		picture.SetPixel(1, 0, new Color(1, 0, 0, 1));
		byte[] png = picture.EncodeToPNG();
		string url = Serve("photo-" + Guid.NewGuid().ToString("N") + ".png", png);
		UITexture first = new GameObject("a").AddComponent<UITexture>(), second = new GameObject("b").AddComponent<UITexture>();
		int shown = 0;
		ImageLoader.DisplayImage(first, url, 0, true, true, ok => shown++);
		ImageLoader.DisplayImage(second, url, 0, true, false, ok => shown++);
		Assert.Same(ImageLoader.defaultPhoto, second.mainTexture);
		TestGame.Until(() => shown == 2, 20);
		Assert.Equal(new[] { 3, 2 }, new[] { first.width, first.height });
		Assert.Equal(png, ((Texture2D)first.mainTexture).EncodeToPNG());
		Assert.Same(first.mainTexture, second.mainTexture);
		string cached = Path.Combine(Application.temporaryCachePath, "fb_photo_cache", Util.MD5(url));
		Assert.Equal(png, File.ReadAllBytes(cached));

		File.Delete(Path.Combine(TestGame.Server.FilesDir, Path.GetFileName(url)));
		NewProcess(typeof(ImageLoader));
		UITexture again = new GameObject("c").AddComponent<UITexture>();
		ImageLoader.DisplayImage(again, url, 0, true, false, ok => shown++);
		TestGame.Until(() => shown == 3, 20);
		Assert.Equal(png, ((Texture2D)again.mainTexture).EncodeToPNG());
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void ImageLoaderCallsBackABatchOnlyOnceAllOfItIsCached()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess(typeof(ImageLoader));
		string url = Serve("batch-" + Guid.NewGuid().ToString("N") + ".png", new Texture2D(2, 2).EncodeToPNG());
		string[] batch = Enumerable.Range(0, 11).Select(i => i % 5 == 0 ? url + "?" + i : "").ToArray();
		bool? allCached = null;
		ImageLoader.CacheImages(new[] { url + "?old" }, () => allCached = false);
		ImageLoader.CacheImages(batch, () => allCached = batch.All(u => u == "" || File.Exists(Path.Combine(Application.temporaryCachePath, "fb_photo_cache", Util.MD5(u)))));
		TestGame.Until(() => allCached != null, 20);
		Assert.True(allCached);
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void PatchListVersionsDecideWhetherACachedAssetIsFetchedAgain()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess();
		byte[] oldBundle = Encoding.UTF8.GetBytes("bundle v1"), newBundle = Encoding.UTF8.GetBytes("bundle v2");
		string name = "ui" + Guid.NewGuid().ToString("N");
		string url = Serve(name + ".unity3d", oldBundle);
		string local = Path.Combine(Application.temporaryCachePath, "Assets", name + ".unity3d");
		Func<string, int> load = version =>
		{
			NewProcess();
			PatchManager.CheckPatch(new JSONObject("{\"entityVersions\":[{\"name\":\"EAItems\",\"url\":\"" + url + "\",\"version\":\"7\"}],"
				+ "\"assetVersions\":[{\"name\":\"" + name + "\",\"url\":\"" + url + "\",\"version\":\"" + version + "\"}]}"));
			VersionInfo list = new VersionInfo();
			list.Load();
			File.Open(list.fullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			Assert.Equal(AssetManager.AssetType.Table, list.patchInfos["EAItems"].patchType);
			PatchInfo p = list.patchInfos[name];
			int result = -2;
			AssetManager.LoadAsset(new AssetManager.AssetBundleRef(p.patchType, p.name, p.url, p.version), null, r => result = (int)r);
			TestGame.Until(() => result != -2, 20);
			return result;
		};

		Assert.Equal(1, load(Util.MD5(Encoding.UTF8.GetString(oldBundle))));
		Assert.Equal(oldBundle, File.ReadAllBytes(local));
		Assert.NotNull(AssetManager.LoadAssetBundle(name));

		Serve(name + ".unity3d", newBundle);
		Assert.Equal(1, load(Util.MD5File(local)));
		Assert.Equal(oldBundle, File.ReadAllBytes(local));
		Assert.Equal(1, load(Util.MD5(Encoding.UTF8.GetString(newBundle))));
		Assert.Equal(newBundle, File.ReadAllBytes(local));

		File.Delete(Path.Combine(TestGame.Server.FilesDir, name + ".unity3d"));
		Assert.Equal(0, load("changed"));
		Assert.False(File.Exists(local));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void UnitArchiveIsExtractedAndItsBundlesFoundAgainFromTheCachedArchive()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		MemoryStream zip = new MemoryStream();
		using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
		using (Stream entry = archive.CreateEntry("lion.unity3d").Open()) entry.Write(new byte[] { 1, 2 }, 0, 2);
		string url = Serve("units" + Guid.NewGuid().ToString("N") + ".zip", zip.ToArray());
		Func<string, int> load = version =>
		{
			NewProcess();
			int result = -2;
			AssetManager.LoadAsset(new AssetManager.AssetBundleRef(AssetManager.AssetType.AssetBundle, "prefab_unit", url, version), null, r => result = (int)r);
			TestGame.Until(() => result != -2, 20);
			return AssetManager.LoadUnitAssetBundle("lion") == null ? -1 : result;
		};
		string units = Path.Combine(Application.temporaryCachePath, "Assets", "prefab_unit");
		Assert.Equal(1, load("new"));
		Directory.Delete(units, true);
		Assert.Equal(1, load(Util.MD5File(units + ".zip")));
		PlayerPrefsManager.IsUnzipUnitAsset = false;
		Assert.Equal(1, load(Util.MD5File(units + ".zip")));
		Assert.Empty(EnginePlayer.Errors);
	}

	[Fact]
	public void DownloadedTableEncryptedByAesIsReadAndAesRoundTrips()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestGame.FreshDir());
		NewProcess();
		string tsv = "ID\tName\tItemType\tIconFileName\tValue\tUnitType\tCombinationProductID\tCombinationMaterialValue\n"
			+ "901\tPatched Stone\tEnhancedStone\tstone_patched\t3\tMammal\t0\t0";
		byte[] json = Encoding.UTF8.GetBytes("{\"EAItems\" : " + JSONObject.TsvToJson(tsv) + "}");
		Directory.CreateDirectory(Path.Combine(Application.temporaryCachePath, "Assets"));
		File.WriteAllText(Path.Combine(Application.temporaryCachePath, "Assets", "EAItems"), Convert.ToBase64String(Aes.Encrypt(json, Aes.Type.Simple)));
		EAItemTable.Datas.Clear();
		new EAItemTable().LoadFile("EAItems");
		Assert.Single(EAItemTable.Datas);
		Assert.Equal("stone_patched", EAItemTable.GetData(901).IconFileName);
		Assert.Equal(EAItemData.ItemType.EnhancedStone, EAItemTable.GetData(901).itemType);

		File.Delete(Path.Combine(Application.temporaryCachePath, "Assets", "EAItems"));
		EAItemTable.Datas.Clear();
		new EAItemTable().LoadFile("EAItems");
		Assert.NotNull(EAItemTable.GetData(1));

		byte[] result;
		Assert.True(Aes.Decrypt(Aes.Encrypt(json, Aes.Type.Simple), Aes.Type.Simple, out result));
		Assert.Equal(json, result);
		byte[] sealedText = Aes.Encrypt(json, Aes.Type.Default);
		Assert.True(Aes.Decrypt(sealedText, Aes.Type.Default, out result));
		Assert.Equal(json, result);
		string[] parts = Encoding.UTF8.GetString(sealedText).Split(':');
		byte[] tampered = Encoding.UTF8.GetBytes(parts[0] + "1:" + parts[1] + ":" + parts[2]);
		Assert.False(Aes.Decrypt(tampered, Aes.Type.Default, out result));
		Assert.Same(tampered, result);
	}
}
