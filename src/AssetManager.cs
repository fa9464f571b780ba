/*
 * Downloads asset bundles and data files into a per-device cache folder, one at a time, and hands
 * out loaded bundles by name. LoadAsset queues an AssetBundleRef. The downloadAssetBundle
 * coroutine then either reuses a cached file whose MD5 matches the expected version or fetches a
 * new copy. It records the result in m_assets, or, for the zipped unit package, unpacks it and
 * records each bundle inside in m_unitAssets. Later calls to LoadAssetBundle, GetAsset and their
 * unit variants read the recorded file into memory on first use and keep the AssetBundle until it
 * is unloaded. Lookups lowercase their key, so stored names must be lower case to be found.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class AssetManager : MonoBehaviour
{
    /// <summary>
    /// Order matters: UnloadAssetBundle(AssetBundleType) walks ranges of these values. Each name,
    /// lowercased, is the m_assets key for that group's bundle, and OutOfIndex marks the end of the
    /// last range.
    /// </summary>
    public enum AssetBundleType
    {
        None,
        Sound,
        Particle,
        Prefab,
        Prefab_Unit,
        Texture,
        Texture_Thumbnail,
        Texture_Skill,
        Texture_Stage,
        OutOfIndex,
    }
    public static bool useEncrypt = true;
    public enum AssetType
    {
        Table = 0,
        AssetBundle,
    }
    /// <summary>
    /// Progress calls pass the WWW progress as a float from 0 to 1. Completion passes an int
    /// status: 1 for loaded, 0 for a download error, -1 for a transfer that stalled past the wait
    /// limit.
    /// </summary>
    public delegate void CallBack(object result);

    /// <summary>
    /// Describes one downloadable file and owns the AssetBundle loaded from it. The download
    /// coroutine fills in path once the file is on disk, and loaded is true while a bundle is held.
    /// </summary>
    public class AssetBundleRef
    {
        public AssetBundle assetBundle;
        public string path;
        public CallBack progress;
        public CallBack complete;

        public AssetBundleRef(AssetType assetType, string assetName, string strUrl, string version)
        {
            this.assetType = assetType;
            this.assetName = assetName;
            this.strUrl = strUrl;
            this.version = version;
        }

        public AssetType assetType { get; set; }
        public string assetName { get; set; }
        /// <summary>
        /// Expected MD5 of the cached file; a mismatch makes the coroutine delete the file and
        /// download it again.
        /// </summary>
        public string version { get; private set; }
        public string strUrl { get; private set; }
        public bool loaded
        {
            get
            {
                return assetBundle != null;
            }
        }

        /// <summary>
        /// Reads the whole file at path into memory and builds the bundle from those bytes. Later
        /// calls return the held bundle until UnloadAssetBundle clears it. Requires path to be set
        /// by the download coroutine first.
        /// </summary>
        public AssetBundle LoadAssetBundle()
        {
            if (!loaded)
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    byte[] bytes = new byte[fileStream.Length];
                    fileStream.Read(bytes, 0, (int)fileStream.Length);

                    assetBundle = AssetBundle.LoadFromMemory(bytes);
                }
            }
            return assetBundle;
        }
        /// <summary>
        /// Passing true also destroys objects already loaded from the bundle. The field is cleared
        /// so the next LoadAssetBundle reads the file from disk again.
        /// </summary>
        public void UnloadAssetBundle(bool unloadAllLoadedObjects = false)
        {
            if (loaded)
            {
                assetBundle.Unload(unloadAllLoadedObjects);
                assetBundle = null;
            }
        }
    }

    private static AssetManager s_instance;
    /// <summary>
    /// Reuses an AssetManager already present in the scene, otherwise creates one on a new
    /// GameObject. OnDestroy and OnApplicationQuit clear the cached reference.
    /// </summary>
    public static AssetManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType(typeof(AssetManager)) as AssetManager;
                if (s_instance == null)
                {
                    s_instance = new GameObject("AssetManager").AddComponent<AssetManager>();
                }
            }
            return s_instance;
        }
    }

    private string m_assetPath;
    /// <summary>
    /// Bundles keyed by asset name, added after a successful download or a hash-verified cache hit.
    /// An entry here makes LoadAsset skip the download entirely.
    /// </summary>
    private Dictionary<string, AssetBundleRef> m_assets = new Dictionary<string, AssetBundleRef>();
    /// <summary>
    /// Bundles unpacked from the prefab_unit package, keyed by file name up to its first dot.
    /// </summary>
    private Dictionary<string, AssetBundleRef> m_unitAssets = new Dictionary<string, AssetBundleRef>();
    private Queue<AssetBundleRef> m_assetDownQueue = new Queue<AssetBundleRef>();
    /// <summary>
    /// True while downloadAssetBundle runs; it keeps DownRequestProgress from starting a second
    /// download.
    /// </summary>
    private bool m_isDownloading;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        // Every cached file and the unpacked unit folder live under this directory.
        m_assetPath = Application.temporaryCachePath + "/Assets/";
        if (!Directory.Exists(m_assetPath))
            Directory.CreateDirectory(m_assetPath);
    }

    /// <summary>
    /// An asset already in m_assets completes at once with 1 and is not checked again. Otherwise
    /// the ref is queued and a download starts if none is running. Table assets never enter
    /// m_assets, so each request for one goes through the coroutine, which reuses the cached file
    /// while its hash still matches.
    /// </summary>
    public static void LoadAsset(AssetBundleRef assetBundleRef, CallBack progress, CallBack complete, float waitingTime = 30)
    {
        assetBundleRef.progress = progress;
        assetBundleRef.complete = complete;
        if (Instance.m_assets.ContainsKey(assetBundleRef.assetName))
        {
            if (assetBundleRef.complete != null)
                complete(1);
        }
        else
        {
            Instance.m_assetDownQueue.Enqueue(assetBundleRef);
            Instance.DownRequestProgress(waitingTime);
        }
    }

    /// <summary>
    /// Starts the next queued download only when none is active. The finishing coroutine calls this
    /// again after a success to drain the queue. After a failure, the queue waits until the next
    /// LoadAsset call.
    /// </summary>
    public void DownRequestProgress(float waitingTime)
    {
        lock (this)
        {
            if (m_isDownloading == false)
            {
                if (m_assetDownQueue.Count > 0)
                {
                    StartCoroutine(downloadAssetBundle(m_assetDownQueue.Dequeue(), waitingTime));
                }
            }
        }
    }

    private void OnGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.EndHorizontal();
    }

    public IEnumerator downloadAssetBundle(AssetBundleRef assetRef, float waitingTime)
    {
        m_isDownloading = true;
        float prevProgress = 0;
        float waitingTimer = 0;
        bool timeOut = false;
        int successStatus = 0;
        bool loadLocalData = true;
        StringBuilder fullPath = new StringBuilder();
        fullPath.Append(m_assetPath);
        fullPath.Append(assetRef.assetName);

        // The lang file is treated as a table whatever type the caller set. It therefore gets no
        // file extension and is not registered as a bundle.
        if (assetRef.assetName == "lang")
        {
            assetRef.assetType = AssetType.Table;
        }

        // Any name containing prefab_unit is cached as .zip and others as .unity3d, so a bundle
        // named particle becomes particle.unity3d in the cache folder. Only the exact name
        // prefab_unit is unpacked below; another name containing it is stored as .zip but
        // registered as an ordinary bundle.
        if (assetRef.assetType == AssetType.AssetBundle)
        {
            if (assetRef.assetName.Contains("prefab_unit") == false)
            {
                fullPath.Append(".unity3d");
            }
            else
            {
                fullPath.Append(".zip");
            }
        }

        if (File.Exists(fullPath.ToString()) == false)
        {
            loadLocalData = false;
        }
        else
        {
            // A cached file whose MD5 differs from version is deleted. For the unit package, the
            // unpacked files and the unzip flag are cleared too, so they are rebuilt from the new
            // archive.
            if (Util.MD5File(fullPath.ToString()) != assetRef.version)
            {
                File.Delete(fullPath.ToString());
                if (assetRef.assetName == "prefab_unit")
                {
                    PlayerPrefsManager.IsUnzipUnitAsset = false;
                    string unitPath = Path.Combine(m_assetPath, assetRef.assetName);
                    if (Directory.Exists(unitPath))
                    {
                        string[] fileNames = Directory.GetFiles(unitPath);
                        for (int i = 0; i < fileNames.Length; ++i)
                        {
                            File.Delete(fileNames[i]);
                        }
                    }
                }
                loadLocalData = false;
            }
        }

        if (loadLocalData == false)
        {
            // A random rnd query parameter is appended, joined with & when the URL already has a
            // query, so each request URL differs.
            string url = assetRef.strUrl;
            if (url.Contains("?") == true)
            {
                url = url + "&rnd=" + Util.Rand();
            }
            else
            {
                url = url + "?rnd=" + Util.Rand();
            }

            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    if (assetRef.progress != null)
                    {
                        assetRef.progress(www.progress);
                    }

                    // The wait limit counts time without progress, not total time, because any
                    // change in progress resets the timer. With waitingTime 30, a transfer stuck
                    // at 0.4 for more than 30 seconds of frame time ends with status -1.
                    if (prevProgress != www.progress)
                    {
                        prevProgress = www.progress;
                        waitingTimer = 0;
                    }
                    else
                    {
                        waitingTimer += Time.deltaTime;
                        if (waitingTimer > waitingTime)
                        {
                            timeOut = true;
                            break;
                        }
                    }
                    yield return null;
                }

                // An error reported by WWW takes precedence and gives 0; a stall that left no
                // error gives -1.
                if (www.error != null)
                {
                    successStatus = 0;
                }
                else if (timeOut == true)
                {
                    successStatus = -1;
                }
                else
                {
                    // The downloaded bytes replace the cache file, which later runs compare
                    // against version.
                    assetRef.path = fullPath.ToString();
                    FileStream fs = File.Open(fullPath.ToString(), FileMode.Create);
                    BinaryWriter writer = new BinaryWriter(fs);

                    writer.Write(www.bytes);
                    writer.Close();
                    fs.Close();

                    if (assetRef.assetType == AssetType.AssetBundle)
                    {
                        if (assetRef.assetName == "prefab_unit")
                        {
                            string unitPath = Path.Combine(m_assetPath, assetRef.assetName);
                            // Extraction overwrites existing files. Each extracted file whose name
                            // contains unity3d becomes a unit entry keyed by the name before its
                            // first dot, replacing any earlier entry: prefab_unit/hero.unity3d is
                            // registered as hero with that file as its path.
                            System.IO.Compression.ZipFile.ExtractToDirectory(fullPath.ToString(), unitPath, true);
                            PlayerPrefsManager.IsUnzipUnitAsset = true;
                            string[] fileNames = Directory.GetFiles(unitPath);
                            foreach (string fileName in fileNames)
                            {
                                if (Path.GetFileName(fileName).Contains("unity3d"))
                                {
                                    string[] paths = fileName.Split(new char[] { '\\', '/' });
                                    string[] lastNames = paths[paths.Length - 1].Split(new char[] { '.' });
                                    if (lastNames.Length > 1)
                                    {
                                        paths[paths.Length - 1] = lastNames[0];
                                    }
                                    AssetBundleRef unitAssetRef = new AssetBundleRef(AssetType.AssetBundle, paths[paths.Length - 1], string.Empty, string.Empty);
                                    unitAssetRef.path = fileName;
                                    if (m_unitAssets.ContainsKey(unitAssetRef.assetName))
                                    {
                                        m_unitAssets[unitAssetRef.assetName] = unitAssetRef;
                                    }
                                    else
                                    {
                                        m_unitAssets.Add(unitAssetRef.assetName, unitAssetRef);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Re-registering replaces the previous ref, so a bundle held by the
                            // old ref can no longer be reached or unloaded through m_assets.
                            if (m_assets.ContainsKey(assetRef.assetName))
                                m_assets[assetRef.assetName] = assetRef;
                            else
                                m_assets.Add(assetRef.assetName, assetRef);
                        }
                    }
                    successStatus = 1;
                }
                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
        }
        else
        {
            if (assetRef.assetType == AssetType.AssetBundle)
            {
                if (assetRef.assetName == "prefab_unit")
                {
                    string unitPath = Path.Combine(m_assetPath, assetRef.assetName);
                    // The cached archive is unpacked again when the unzip flag is false or the
                    // folder is missing, after deleting any files left in the folder. Otherwise
                    // the files already unpacked are registered as they are.
                    if (!PlayerPrefsManager.IsUnzipUnitAsset == true || !Directory.Exists(unitPath))
                    {
                        if (Directory.Exists(unitPath))
                        {
                            string[] oldfileNames = Directory.GetFiles(unitPath);
                            for (int i = 0; i < oldfileNames.Length; ++i)
                            {
                                File.Delete(oldfileNames[i]);
                            }
                        }
                        System.IO.Compression.ZipFile.ExtractToDirectory(fullPath.ToString(), unitPath, true);
                        PlayerPrefsManager.IsUnzipUnitAsset = true;
                    }
                    string[] fileNames = Directory.GetFiles(unitPath);
                    foreach (string fileName in fileNames)
                    {
                        if (Path.GetFileName(fileName).Contains("unity3d"))
                        {
                            string[] paths = fileName.Split(new char[] { '\\', '/' });
                            string[] lastNames = paths[paths.Length - 1].Split(new char[] { '.' });
                            if (lastNames.Length > 1)
                            {
                                paths[paths.Length - 1] = lastNames[0];
                            }
                            AssetBundleRef unitAssetRef = new AssetBundleRef(AssetType.AssetBundle, paths[paths.Length - 1], string.Empty, string.Empty);
                            unitAssetRef.path = fileName;
                            if (m_unitAssets.ContainsKey(unitAssetRef.assetName))
                            {
                                m_unitAssets[unitAssetRef.assetName] = unitAssetRef;
                            }
                            else
                            {
                                m_unitAssets.Add(unitAssetRef.assetName, unitAssetRef);
                            }
                        }
                    }
                }
                else
                {
                    // A verified cache hit is registered with its path without reading the file;
                    // the bundle itself is loaded on the first LoadAssetBundle.
                    assetRef.path = fullPath.ToString();
                    if (m_assets.ContainsKey(assetRef.assetName))
                        m_assets[assetRef.assetName] = assetRef;
                    else
                        m_assets.Add(assetRef.assetName, assetRef);
                }
            }
            successStatus = 1;
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();
        // The busy flag is cleared before chaining so DownRequestProgress can start the next
        // queued item. That item is started before this ref's complete callback runs.
        m_isDownloading = false;
        if (successStatus == 1)
        {
            DownRequestProgress(waitingTime);
        }
        if (assetRef.complete != null)
        {
            assetRef.complete(successStatus);
        }
    }
    /// <summary>
    /// The key is lowercased before lookup, so only entries registered under a lower-case name are
    /// found; unknown names return null.
    /// </summary>
    public static AssetBundle LoadAssetBundle(string key)
    {
        AssetBundleRef assetBundleRef;
        if (Instance.m_assets.TryGetValue(key.ToLower(), out assetBundleRef))
        {
            return assetBundleRef.LoadAssetBundle();
        }
        return null;
    }
    public static void UnloadAssetBundle(string key, bool unloadAllLoadedObjects = false)
    {
        AssetBundleRef assetBundleRef;
        if (Instance.m_assets.TryGetValue(key.ToLower(), out assetBundleRef))
        {
            assetBundleRef.UnloadAssetBundle(unloadAllLoadedObjects);
        }
    }
    /// <summary>
    /// Looks up a bundle unpacked from the unit package by its lowercased file name and loads it
    /// from disk on first use.
    /// </summary>
    public static AssetBundle LoadUnitAssetBundle(string unitName)
    {
        AssetBundleRef assetBundleRef;
        if (Instance.m_unitAssets.TryGetValue(unitName.ToLower(), out assetBundleRef))
        {
            return assetBundleRef.LoadAssetBundle();
        }
        return null;
    }
    /// <summary>
    /// Unloads every unit bundle at once. The entries stay registered, so each can be loaded again
    /// from its file.
    /// </summary>
    public static void UnloadUnitAssetBundle(bool unloadAllLoadedObjects = false)
    {
        foreach (AssetBundleRef assetBundleRef in Instance.m_unitAssets.Values)
        {
            assetBundleRef.UnloadAssetBundle(unloadAllLoadedObjects);
        }
    }
    public static void DebugPrint()
    {
    }
    /// <summary>
    /// Maps a group to a half-open range of enum values and unloads the bundle named by each value,
    /// lowercased. Particle covers only Particle, Prefab covers Prefab and Prefab_Unit, Texture
    /// covers Texture through Texture_Stage, and None covers every value before OutOfIndex. Other
    /// values unload just themselves. Prefab_Unit always unloads all unit bundles rather than a
    /// bundle of that name.
    /// </summary>
    public static void UnloadAssetBundle(AssetBundleType assetType, bool unloadAllLoadedObjects = false)
    {
        AssetBundleType start = AssetBundleType.None;
        AssetBundleType end = AssetBundleType.None;

        switch (assetType)
        {
            case AssetBundleType.Particle:
                start = AssetBundleType.Particle;
                end = AssetBundleType.Prefab;
                break;
            case AssetBundleType.Prefab:
                start = AssetBundleType.Prefab;
                end = AssetBundleType.Texture;
                break;
            case AssetBundleType.Texture:
                start = AssetBundleType.Texture;
                end = AssetBundleType.OutOfIndex;
                break;
            case AssetBundleType.None:
                start = AssetBundleType.None;
                end = AssetBundleType.OutOfIndex;
                break;
            case AssetBundleType.Texture_Stage:
                start = AssetBundleType.Texture_Stage;
                end = AssetBundleType.Texture_Stage;
                break;
            default:
                start = assetType;
                end = assetType;
                break;
        }

        if (start == end)
        {
            if (start == AssetBundleType.Prefab_Unit)
            {
                UnloadUnitAssetBundle(unloadAllLoadedObjects);
            }
            else
            {
                UnloadAssetBundle(start.ToString(), unloadAllLoadedObjects);
            }
        }
        else
        {
            for (AssetBundleType type = start; type < end; ++type)
            {
                if (type == AssetBundleType.Prefab_Unit)
                {
                    UnloadUnitAssetBundle(unloadAllLoadedObjects);
                }
                else
                {
                    UnloadAssetBundle(type.ToString(), unloadAllLoadedObjects);
                }
            }
        }
    }
    /// <summary>
    /// Loads assetName of type T from the group's bundle after turning backslashes into slashes.
    /// Materials get their shader looked up again by name, and GameObjects go through
    /// Util.RefreshShader. Any exception is swallowed and whatever asset holds at that point is
    /// returned, so a missing bundle or asset yields null for reference types.
    /// </summary>
    public static T GetAsset<T>(AssetBundleType key, string assetName)
    {
        assetName = assetName.Replace('\\', '/');

        object asset = null;
        try
        {
            AssetBundle assetBundle = LoadAssetBundle(key.ToString());
            if (assetBundle != null)
            {
                asset = assetBundle.LoadAsset(assetName, typeof(T));
                if (typeof(T) == typeof(Material))
                {
                    ((Material)asset).shader = Shader.Find(((Material)asset).shader.name);
                }
                else if (asset is GameObject)
                {
                    Util.RefreshShader((GameObject)asset);
                }
            }
        }
        catch { }
        return (T)asset;
    }
    /// <summary>
    /// Same steps as GetAsset, but reads from a bundle unpacked from the unit package, chosen by
    /// unit name.
    /// </summary>
    public static T GetUnitAsset<T>(string unitName, string assetName)
    {
        assetName = assetName.Replace('\\', '/');
        object asset = null;
        try
        {
            AssetBundle assetBundle = LoadUnitAssetBundle(unitName);
            if (assetBundle != null)
            {
                asset = assetBundle.LoadAsset(assetName, typeof(T));
                if (typeof(T) == typeof(Material))
                {
                    ((Material)asset).shader = Shader.Find(((Material)asset).shader.name);
                }
                else if (asset is GameObject)
                {
                    Util.RefreshShader((GameObject)asset);
                }
            }
        }
        catch { }
        return (T)asset;
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    /// <summary>
    /// Unloads every m_assets bundle together with the objects loaded from it.
    /// </summary>
    void OnApplicationQuit()
    {
        s_instance = null;
        ResourcesManager.CleanCached(AssetBundleType.None);
        foreach (AssetBundleRef assetBundleRef in m_assets.Values)
        {
            assetBundleRef.UnloadAssetBundle(true);
        }
    }
}
