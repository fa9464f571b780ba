/*
 * Loads assets by bundle type and path, and keeps every loaded asset in a static two-level cache.
 * LoadAsset first checks the cache. For the Prefab_Unit type it next tries
 * AssetManager.GetUnitAsset. For any type other than None it then tries AssetManager.GetAsset.
 * Last, it falls back to Resources.Load. Whichever source succeeds is stored under the type and
 * the normalized path. The cleaning methods empty cache entries and ask AssetManager to unload
 * bundles, and CleanCached also frees unused resources and forces a collection. The atlas helpers
 * resolve names under an Atlas folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ResourcesManager
{

    public ResourcesManager()
    {
    }

    /// <summary>
    /// Outer key is the bundle type, inner key is the path with backslashes turned into slashes; a
    /// null inner value is treated as a miss.
    /// </summary>
    private static Dictionary<AssetManager.AssetBundleType, Dictionary<string, object>> m_cachedAsset = new Dictionary<AssetManager.AssetBundleType, Dictionary<string, object>>();
    public static Dictionary<AssetManager.AssetBundleType, Dictionary<string, object>> cachedAsset { get { return m_cachedAsset; } }

    // Atlas
    // 아틀라스 정보를 가져온다.
    public static UIAtlas LoadAtlas(string atlasName)
    {
        // The path is relative to a Resources folder; the result is null if nothing is found there
        // or the asset is not a UIAtlas.
        StringBuilder path = new StringBuilder();
        path.AppendFormat("Atlas/{0}", atlasName);
        return Resources.Load(path.ToString(), typeof(UIAtlas)) as UIAtlas;
    }

    /// <summary>
    /// 캐시에 Asset 텍스쳐를 등록한다.
    /// </summary>
    /// <param name="atlasName"></param>
    public static void LoadAtlasTexture(string atlasName)
    {
        StringBuilder path = new StringBuilder();
        path.AppendFormat("Atlas/{0}", atlasName);
        Material material = Util.LoadTexture(path.ToString(), path.ToString());
        UIAtlas atlas = LoadAtlas(atlasName);
        // The material from Util.LoadTexture is assigned only when the atlas itself loads.
        if (atlas != null)
        {
            atlas.spriteMaterial = material;
        }
    }

    /// <summary>
    /// 아틀라스 텍스쳐를 메모리에서 삭제한다.
    /// </summary>
    /// <param name="atlasName"></param>
    public static void UnloadAtlasTexture(string atlasName)
    {
        StringBuilder path = new StringBuilder();
        path.AppendFormat("Atlas/{0}", atlasName);
        Util.UnloadTexture(path.ToString(), path.ToString());
    }

    /// <summary>
    /// Asset 파일을 로딩하고 캐시에 등록한다.
    /// 경로에 "\\"가 있으면 "/"로 바꾼다.
    /// </summary>
    /// <param name="path">경로</param>
    /// <returns></returns>
    public static T LoadAsset<T>(AssetManager.AssetBundleType assetType, string path)
    {
        // The bundle type's enum name becomes the asset key, which only the Prefab_Unit branch
        // uses.
        return LoadAsset<T>(assetType, assetType.ToString(), path);
    }
    public static T LoadAsset<T>(AssetManager.AssetBundleType assetType, string assetKey, string path)
    {
        // The normalized path keys the cache and Resources.Load, while the AssetManager calls
        // below receive the path as passed in.
        string assetPath = path.Replace('\\', '/');

        object loadedAsset = null;

        if (m_cachedAsset.ContainsKey(assetType) && m_cachedAsset[assetType] != null && m_cachedAsset[assetType].ContainsKey(assetPath) && m_cachedAsset[assetType][assetPath] != null)
        {
            loadedAsset = m_cachedAsset[assetType][assetPath];
        }
        else
        {
            // unit file의 경우 asset번들에 들어있는지 확인한다.
            if (assetType == AssetManager.AssetBundleType.Prefab_Unit)
            {
                // On a miss the code falls through to the general bundle lookup and then to
                // Resources.
                loadedAsset = AssetManager.GetUnitAsset<T>(assetKey, path);
                if (loadedAsset != null)
                {
                    if (!m_cachedAsset.ContainsKey(assetType))
                    {
                        m_cachedAsset.Add(assetType, new Dictionary<string, object>());
                    }
                    if (!m_cachedAsset[assetType].ContainsKey(assetPath))
                    {
                        m_cachedAsset[assetType].Add(assetPath, loadedAsset);
                    }
                    else
                    {
                        m_cachedAsset[assetType][assetPath] = loadedAsset;
                    }

                    return (T)loadedAsset;
                }
            }

            // None skips bundle lookups entirely and goes straight to Resources.Load.
            if ((assetType != AssetManager.AssetBundleType.None))
            {
                loadedAsset = AssetManager.GetAsset<T>(assetType, path);
                if (loadedAsset != null)
                {
                    if (!m_cachedAsset.ContainsKey(assetType))
                    {
                        m_cachedAsset.Add(assetType, new Dictionary<string, object>());
                    }
                    if (!m_cachedAsset[assetType].ContainsKey(assetPath))
                    {
                        m_cachedAsset[assetType].Add(assetPath, loadedAsset);
                    }
                    else
                    {
                        m_cachedAsset[assetType][assetPath] = loadedAsset;
                    }
                    return (T)loadedAsset;
                }
            }
            // 위 단계가 통과하지 않으면 Resource에서 파일을 읽어온다
            loadedAsset = Resources.Load(assetPath, typeof(T));
            if (loadedAsset != null)
            {
                if (!m_cachedAsset.ContainsKey(assetType))
                {
                    m_cachedAsset.Add(assetType, new Dictionary<string, object>());
                }
                if (!m_cachedAsset[assetType].ContainsKey(assetPath))
                {
                    m_cachedAsset[assetType].Add(assetPath, loadedAsset);
                }
                else
                {
                    m_cachedAsset[assetType][assetPath] = loadedAsset;
                }
            }
        }


        // When every source misses, nothing is cached, so the next call retries all of them; for a
        // reference T this returns null.
        return (T)loadedAsset;
    }

    /// <summary>
    /// 캐싱된 asset의 수가 number 이상일 경우 캐싱된 asset을 정리한다.
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static bool CleanCachedOverNumberOf(AssetManager.AssetBundleType assetType, int number)
    {
        // Example: with number 50, a type holding 50 entries is cleared and returns true, while 49
        // entries returns false; an absent type also returns false.
        if (m_cachedAsset.ContainsKey(assetType) && m_cachedAsset[assetType].Count >= number)
        {

            if (assetType == AssetManager.AssetBundleType.Prefab_Unit) // unit과 prefab은 같은 asset을 공유함
            {
                // Only Prefab_Unit unloads its bundle; other types just drop their cached
                // references.
                AssetManager.UnloadAssetBundle(assetType, false);
            }
            m_cachedAsset[assetType].Clear();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 모든 캐싱된 asset의 정보를 제거한다.
    /// </summary>
    public static void CleanCached(AssetManager.AssetBundleType assetType)
    {
        // The ranges rely on the enum's declaration order. Particle covers types from Particle up
        // to but not including Prefab, and None covers everything up to OutOfIndex.
        AssetManager.AssetBundleType start = AssetManager.AssetBundleType.None;
        AssetManager.AssetBundleType end = AssetManager.AssetBundleType.None;
        switch (assetType)
        {
            case AssetManager.AssetBundleType.Particle:
                start = AssetManager.AssetBundleType.Particle;
                end = AssetManager.AssetBundleType.Prefab;
                break;
            case AssetManager.AssetBundleType.Prefab:
                start = AssetManager.AssetBundleType.Prefab;
                end = AssetManager.AssetBundleType.Texture;
                break;
            case AssetManager.AssetBundleType.Texture:
                start = AssetManager.AssetBundleType.Texture;
                end = AssetManager.AssetBundleType.OutOfIndex;
                break;
            case AssetManager.AssetBundleType.None:
                start = AssetManager.AssetBundleType.None;
                end = AssetManager.AssetBundleType.OutOfIndex;
                break;
            default:
                start = assetType;
                end = assetType;
                break;
        }

        // This is the default case: only the given type is cleared and its bundle unloaded.
        if (start == end)
        {
            if (m_cachedAsset.ContainsKey(assetType))
            {
                m_cachedAsset[assetType].Clear();
            }
            AssetManager.UnloadAssetBundle(assetType, false);
        }
        else
        {
            // The range is half-open, so end itself is never touched.
            for (AssetManager.AssetBundleType item=start; item<end; item++)
            {
                if (m_cachedAsset.ContainsKey(item))
                {
                    m_cachedAsset[item].Clear();
                }
                AssetManager.UnloadAssetBundle(item, false);
            }
        }

        //GC setting
        Resources.UnloadUnusedAssets();

        // This forces a collection of generation 0 only, after Unity has released unreferenced
        // assets.
        GC.Collect(0, GCCollectionMode.Forced);
    }

    public static void DebugPrint()
    {
    }
}
