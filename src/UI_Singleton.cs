/*
 * Generic lazy singleton for UI components. Instance returns a scene object of type T, or
 * instantiates the prefab named after T and parents it under the UIManager camera. Static state is
 * kept per T; destruction clears it, and quitting stops further lookups.
 */
using System;

using UnityEngine;

public abstract class UI_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    protected Transform _cachedTransform;

    private static bool applicationIsQuitting = false;

    public static T Instance
    {

        get
        {
            if (applicationIsQuitting == true)
            {
                return null;
            }

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance == null)
                {
                    // UIManager itself gets no parent, which also keeps this lookup from recursing
                    // into itself.
                    Transform parent = (typeof(T) != typeof(UIManager)) ? UIManager.Instance.uiParent : null;

                    // The prefab path is the fixed folder plus the type name, and the clone is
                    // renamed to that type name.
                    _instance = GameObject.Instantiate(ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, string.Format("LZ/UI/{0}", typeof(T).Name))).GetComponent<T>();
                    _instance.transform.parent = parent;

                    _instance.transform.localPosition = Vector3.zero;
                    _instance.transform.localScale = Vector3.one;

                    _instance.gameObject.name = _instance.GetType().Name;
                }
            }

            return _instance;
        }
    }

    public static bool HasInstance
    {
        // Uses Unity's overloaded null check, so a destroyed instance reads as absent.
        get { return !UI_Singleton<T>.IsDestroyed; }
    }

    //--------------------------------------------------
    // Simple check to determine if the object
    // has already been destroyed or not
    //--------------------------------------------------        
    public static bool IsDestroyed
    {
        get
        {
            if (_instance == null)
                return true;

            return false;
        }
    }

    //--------------------------------------------------
    // Called by Unity when the gameObject is destroyed
    //--------------------------------------------------              
    protected virtual void OnDestroy()
    {
        _instance = null;
        _cachedTransform = null;

        Resources.UnloadUnusedAssets();
        // Every destroy also unloads unused assets and runs a generation-0 collection.
        GC.Collect(0, GCCollectionMode.Optimized);
    }

    //--------------------------------------------------
    // Called by Unity when the application quits
    //--------------------------------------------------         
    protected virtual void OnApplicationQuit()
    {
        _instance = null;
        _cachedTransform = null;
        applicationIsQuitting = true;
    }

    //--------------------------------------------------
    // Some shared member properties
    //--------------------------------------------------         
    public Transform cachedTransform
    {
        get
        {
            // Caches the singleton instance's transform, which may not be this object's.
            if (HasInstance && _cachedTransform == null)
            {
                _cachedTransform = _instance.transform;
            }

            return _cachedTransform;
        }
    }

    public virtual void ShowUI(params object[] param)
    {
        this.gameObject.SetActive(true);
    }

    public virtual void HideUI()
    {
        // Destroys the singleton's object, not necessarily this one; OnDestroy then clears the
        // static reference.
        Destroy(_instance.gameObject);
    }

    public virtual void Refresh()
    {

    }
}
