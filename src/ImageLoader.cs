/*
 * Downloads pictures by URL, keeps them in a per-URL texture cache backed by PNG files in the
 * temporary cache folder named by the MD5 of the URL, and shows them on NGUI UITextures or
 * Renderer materials. DisplayImage requests go into one list that doDisplay drains one at a time:
 * _display runs as a coroutine, and when it finishes it calls doDisplay again, while
 * m_isDisplaying keeps a second run from starting meanwhile. CacheImages instead spreads a batch
 * of URLs over five parallel coroutines, and Update fires the batch callback once every slot in
 * m_cacheThreadFinish is true. The texture caches and the on-disk name list are static, so all
 * requests share them, and Instance creates the single loader object on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ImageLoader : MonoBehaviour
{
    /// <summary>
    /// One pending display request; each constructor sets either renderer or uiTexture and leaves
    /// the other null, which is how _display and Cancel tell the target kind apart.
    /// </summary>
    class PhotoQueue{
        public Renderer renderer;
        public UITexture uiTexture;
        public string url;
        public bool useDefaultImage;
        public float roundedCorner;
        public bool isPixelPerfect;
        public Action<bool> callback;
        public PhotoQueue(UITexture texture, string url , float round = 0,bool useDefaultImage = true,bool isPixelPerfect = false, Action<bool> callback = null) {
            this.url = url;
            this.uiTexture = texture;
            this.roundedCorner = round;
            this.useDefaultImage = useDefaultImage;
            this.isPixelPerfect = isPixelPerfect;
            this.callback = callback;
        }
        /// <summary>
        /// Renderer requests default useDefaultImage to false, unlike the UITexture constructor,
        /// though DisplayImage always passes its own value.
        /// </summary>
        public PhotoQueue(Renderer renderer, string url, float round = 0, bool useDefaultImage = false, bool isPixelPerfect = false, Action<bool> callback = null) {
            this.url = url;
            this.renderer = renderer;
            this.roundedCorner = round;
            this.useDefaultImage = useDefaultImage;
            this.isPixelPerfect = isPixelPerfect;
            this.callback = callback;
        }
    }

    private string m_appTempCachePath = null;
    public const string TAG                                                   = "ImageLoader";
    const int IMAGE_WIDTH                                                     = 100;
    const int IMAGE_HEIGHT                                                    = 100;
    /// <summary>
    /// Files last accessed more than this many days ago are deleted by checkOldPhoto.
    /// </summary>
    const int IMAGE_AGE                                                       = 7; // Unit: day

    /// <summary>
    /// Placeholder texture, loaded by Instance on first use and shared by every request that asks
    /// for it.
    /// </summary>
    public static Texture2D defaultPhoto                                      = null;

    /// <summary>
    /// File names (MD5 of the URL) found in the cache folder; null until checkOldPhoto first runs,
    /// after which it is never rebuilt.
    /// </summary>
    static List<string> localFileHashList = null;

    /// <summary>
    /// Maps a source texture to its corner-rounded copy, so rounding is computed once per source
    /// whatever corner size later requests ask for.
    /// </summary>
    private static Dictionary<Texture2D, Texture2D> m_cachedRoundTexture      = null;
    /// <summary>
    /// Maps a URL to its loaded texture; a URL whose download failed is never added, so it is
    /// fetched again on the next request.
    /// </summary>
    private static Dictionary<string, Texture2D> m_cachedTexture              = null;

    private bool m_isInit                                                     = false;
    private bool m_isDisplaying                                               = false;
    /// <summary>
    /// One done flag per CacheImages coroutine; the array length of 5 sets how many downloads run
    /// in parallel.
    /// </summary>
    private bool[] m_cacheThreadFinish                                        = new bool[5];
    private List<PhotoQueue> m_downloadQueue                                  = new List<PhotoQueue>();

    private PhotoQueue m_currentQueue                                         = null;
    
    /// <summary>
    /// Per-slot URL queues for CacheImages, indexed the same way as m_cacheThreadFinish.
    /// </summary>
    private Queue<string>[] m_cacheImageUrls                                  = null;

    private static ImageLoader m_instance                                     = null;
    /// <summary>
    /// Batch callback from CacheImages; while it is non-null, Update keeps checking whether all
    /// slots have finished.
    /// </summary>
    private static Action m_cacheImageCallback                                = null;

    public static ImageLoader Instance
    {
        get
        {
            // AddComponent runs Awake, which already calls _init; the second _init call does
            // nothing because m_isInit is set.
            if (m_instance == null) {
                m_instance = new GameObject(TAG).AddComponent<ImageLoader>();
                m_instance._init();
                
                if (defaultPhoto == null) {
                    defaultPhoto = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.None, "UITexture/photo_default");
                }
            }
            return m_instance;
        }
    }   

    void Awake()
    {
        _init();
        // Keeps the loader and its running coroutines alive across scene loads.
        DontDestroyOnLoad(this);
    }
    
    void _init()
    {
        if (m_isInit == false) {
            m_isInit = true;
            if (m_cachedTexture == null) {
                m_cachedTexture = new Dictionary<string, Texture2D>();
            }
            if (m_cachedRoundTexture == null) {
                m_cachedRoundTexture = new Dictionary<Texture2D, Texture2D>();
            }
            m_downloadQueue = new List<PhotoQueue>();

            // Runs after the caches exist and builds the disk name list that _display and
            // _cacheImages consult before downloading.
            checkOldPhoto();            
        }
    }
    void checkOldPhoto()
    {    
        if (localFileHashList== null) {    
            localFileHashList= new List<string>();
            DateTime currTime = DateTime.Now;
            // getPath creates the folder if it is missing, so GetFiles has a directory to read on
            // first run.
            string[] files = Directory.GetFiles(getPath());
            for (int i = 0, length = files.Length; i < length; i ++) {
                string path = files[i];
                TimeSpan lastAccessTimeSpan = currTime - File.GetLastAccessTime(path);
                // Example: a file last accessed 8.5 days ago has TotalDays 8.5, which is over 7,
                // so it is deleted; one accessed exactly 7 days ago is kept.
                if (lastAccessTimeSpan.TotalDays > IMAGE_AGE) {
                    File.Delete(path);
                    continue;
                }
                
                // Keeps only the text after the last '/', the MD5 name, so entries match what
                // getName returns for lookups.
                string[] parts = path.Split('/');          
                string name = parts[parts.Length - 1];
                localFileHashList.Add(name);
            }
        }
    }
    
    public static void DisplayImage(UITexture uiTexture, string url, float rounded = 0, bool UseDefaultPhoto = true, bool isPixelPerfect = false, Action<bool> callback = null)
    {          
        // Drops an earlier waiting request for the same UITexture so an older URL cannot overwrite
        // the new one.
        Cancel(uiTexture);        
        
        // The placeholder is shown at once, before queuing, so the target is not left blank while
        // the request waits.
        if (uiTexture != null && UseDefaultPhoto) {
            uiTexture.mainTexture = defaultPhoto;
            if (isPixelPerfect) {
                uiTexture.MakePixelPerfect();
            }
        }

        // A null or empty URL leaves only the placeholder and never invokes the callback.
        if (string.IsNullOrEmpty(url) == false) {
            Instance.Enqueue(new PhotoQueue(uiTexture, url, rounded, UseDefaultPhoto, isPixelPerfect, callback));
            Instance.doDisplay();
        }
    }

    public static void DisplayImage(Renderer renderer, string url, float rounded = 0, bool UseDefaultPhoto = true, bool isPixelPerfect = false, Action<bool> callback = null)
    {
        Cancel(renderer);

        // Assigns a fresh copy of the material so setting its texture does not change other
        // renderers that share the original.
        if (renderer != null && UseDefaultPhoto && renderer.material != null) {
            (renderer.material = new Material(renderer.material)).mainTexture = defaultPhoto;
        }

        if(string.IsNullOrEmpty(url) == false) {            
            Instance.Enqueue(new PhotoQueue(renderer, url, rounded, UseDefaultPhoto, isPixelPerfect, callback));
            Instance.doDisplay();
        }
    }

    /// <summary>
    /// Searches only requests still waiting in the list and hands the first match, or null, to the
    /// instance overload.
    /// </summary>
    public static void Cancel(UITexture uiTexture)
    {
        List<PhotoQueue> queue = Instance.m_downloadQueue;
        PhotoQueue item = null;
        for (int i = 0; i < queue.Count; i ++) {
            if (queue[i].uiTexture == uiTexture) {
                item = queue[i];
                break;
            }
        }
        Instance.Cancel(item);

    }
    public static void Cancel(Renderer renderer)
    {
        List<PhotoQueue> queue = Instance.m_downloadQueue;
        PhotoQueue item = null;
        for (int i = 0; i < queue.Count; i ++) {
            if (queue[i].renderer == renderer) {
                item = queue[i];
                break;
            }
        }
        Instance.Cancel(item);
    }

    void Cancel(PhotoQueue item)
    {
        if (item != null) {
            List<PhotoQueue> queue = m_downloadQueue;
            queue.Remove(item);

            if (item.uiTexture == m_instance.m_currentQueue.uiTexture ||
                item.renderer == m_instance.m_currentQueue.renderer) {
                StopCoroutine("_display");
            }
        }
    }

    void doDisplay()
    {        
        // Only one _display runs at a time; requests are served in the order they were added.
        if (!m_isDisplaying) {
            if (m_downloadQueue.Count > 0) {
                m_currentQueue = Dequeue();
                StartCoroutine(_display(m_currentQueue));
            }
        }
    }

    private IEnumerator _display(PhotoQueue queue)
    {
        string url = queue.url;
        
        string fileName = getName(url);
        
        // tex is the interim image shown while downloading: the placeholder if requested,
        // otherwise whatever texture the target already shows.
        Texture2D tex = null;
        if (queue.useDefaultImage) {
            tex = defaultPhoto;
        } else if (queue.uiTexture != null && queue.uiTexture.mainTexture is Texture2D) {
            tex = (Texture2D)queue.uiTexture.mainTexture;
        } else if (queue.renderer != null && queue.renderer.material != null && queue.renderer.material.mainTexture is Texture2D) {
            tex = (Texture2D)queue.renderer.material.mainTexture;
        }
        // Set before the first yield so DisplayImage calls made during the download only enqueue.
        m_isDisplaying = true;
        if (queue.uiTexture != null || queue.renderer != null) {
            // On a cache hit the interim assignment and the download are skipped.
            if (m_cachedTexture.ContainsKey(url) == false) {
                if (queue.uiTexture != null) {
                    queue.uiTexture.mainTexture = tex;
                    if (queue.isPixelPerfect) {
                        queue.uiTexture.MakePixelPerfect();
                    }
                }
                else if (queue.renderer != null && queue.renderer.material != null) {
                    
                    Material mat = new Material(queue.renderer.material);
                    mat.mainTexture = tex;
                    queue.renderer.material = mat;
                }

                // The disk copy is used when its name is listed; otherwise the picture is
                // downloaded.
                if (localFileHashList.Contains(fileName) == false) {
                    using (WWW www = new WWW(url)) {
                        yield return www;
                        // The ContainsKey check is repeated because a CacheImages coroutine may
                        // add the same URL while this one waits on the yield, and Dictionary.Add
                        // throws on a duplicate key.
                        if (www.error == null && m_cachedTexture.ContainsKey(url) == false) {
                            m_cachedTexture.Add(url, saveFile(url, www.texture));
                        }
                    }
                }
                else {
                    m_cachedTexture.Add(url, loadLocalFile(url));
                }
            }
            
            // After a failed download, the placeholder is used only if requested; otherwise tex
            // keeps the interim image.
            if(m_cachedTexture.ContainsKey(url) == false && queue.useDefaultImage){
                tex = defaultPhoto;
            }else if (m_cachedTexture.ContainsKey(url) && m_cachedTexture[url] != null) {                
                tex = m_cachedTexture[url];
                
                // White with zero alpha, so pixels written with it become fully transparent.
                Color32 clear = new Color(1,1,1,0);
                // roundedCorner is a fraction of the image size; values up to 0.01 mean no
                // rounding.
                if (queue.roundedCorner > 0.01f) {
                    if (m_cachedRoundTexture.ContainsKey(tex)) {
                        tex = m_cachedRoundTexture[tex];
                    }
                    else {
                        float width = tex.width;
                        float height = tex.height;
                        // Create Rounded, Shared Texture
                        Texture2D roundedTex = new Texture2D(IMAGE_WIDTH, IMAGE_HEIGHT, TextureFormat.ARGB32, false, false);
                        // LoadImage resizes the texture to the PNG's own size, so the 100x100
                        // given above does not limit the copy.
                        roundedTex.LoadImage(tex.EncodeToPNG());

                        // Example: a 200x200 image with roundedCorner 0.1 gives a corner radius of
                        // 20 pixels in each direction.
                        float roundedSizeW = width * queue.roundedCorner;
                        float roundedSizeH = height * queue.roundedCorner;
                        // index walks one full turn of a circle in steps of 1/(width*10), e.g.
                        // 1/2000 for width 200; each quarter turn belongs to one corner, and for
                        // each point on the arc the column between the arc and the image edge is
                        // cleared.
                        for (float index = 0; index <= 1.0f; index += 1/(width * 10)) {    
                            if (0 <= index && index <= 0.25f) {
                                // The arc centre sits roundedSizeW in from the right edge for the
                                // first and last quarters and roundedSizeW in from the left edge
                                // for the middle two.
                                float x = Mathf.Cos(index * 3.141593f * 2) * roundedSizeW + width - roundedSizeW;
                                float minY = Mathf.Sin(index * 3.141593f * 2) * roundedSizeH + height - roundedSizeH;
                                for (float y = minY; y <= height; y ++) { 
                                    roundedTex.SetPixel((int)x, (int)(height - y - 1), clear);
                                }
                            }
                            if (0.25f <= index && index <= 0.5f) {
                                float x = Mathf.Cos(index * 3.141593f * 2) * roundedSizeW + roundedSizeW;
                                float minY = Mathf.Sin(index * 3.141593f * 2) * roundedSizeH + height - roundedSizeH;
                                for (float y = minY; y <= height; y ++) { 
                                    roundedTex.SetPixel((int)x, (int)(height - y - 1), clear);
                                }
                            }
                            // In the lower half of the turn sin is negative, so the cleared column
                            // runs from 0 up to the arc instead of from the arc up to height.
                            if (0.5f <= index && index <= 0.75f) {
                                float x = Mathf.Cos(index * 3.141593f * 2) * roundedSizeW + roundedSizeW;
                                float maxY = Mathf.Sin(index * 3.141593f * 2) * roundedSizeH + roundedSizeH;
                                for (float y = 0; y <= maxY; y ++) { 
                                    roundedTex.SetPixel((int)x, (int)(height - y - 1), clear);
                                }
                            }
                            if (0.75f <= index && index <= 1) {
                                float x = Mathf.Cos(index * 3.141593f * 2) * roundedSizeW + width - roundedSizeW;
                                float maxY = Mathf.Sin(index * 3.141593f * 2) * roundedSizeH + roundedSizeH;
                                for (float y = 0; y <= maxY; y ++) { 
                                    roundedTex.SetPixel((int)x, (int)(height - y - 1), clear);
                                }
                            }
                        }
                        // Apply uploads the SetPixel changes; without it the cleared corners would
                        // not appear.
                        roundedTex.Apply();
                        m_cachedRoundTexture.Add(tex, roundedTex);
                        
                        tex = roundedTex;
                    }
                }
            }else if(queue.useDefaultImage){
                tex = defaultPhoto;
            }
        }
        // Final assignment runs for both cache hits and misses; on a miss without the placeholder,
        // tex is still the interim image.
        if (queue.uiTexture != null) {
            queue.uiTexture.mainTexture = tex;
            if (queue.isPixelPerfect) {
                queue.uiTexture.MakePixelPerfect();
            }
        }
        else if (queue.renderer != null && queue.renderer.material != null) {                                  
            Material mat = new Material(queue.renderer.material);
            mat.mainTexture = tex;
            queue.renderer.material = mat;   
        }
        // The callback always receives true, even when the download failed.
        if (queue.callback != null) {
            queue.callback(true);
        }
        
        // Clearing the flag first lets doDisplay start the next waiting request.
        m_isDisplaying = false;        
        doDisplay();           
    }

    private void Enqueue(PhotoQueue queue)
    {
        m_downloadQueue.Add(queue);
    }

    private PhotoQueue Dequeue()
    {
        PhotoQueue q = null;
        if (m_downloadQueue.Count > 0) {
            q = m_downloadQueue[0];
            m_downloadQueue.RemoveAt(0);
        }
        return q;
    }

    private static Material getMaterial()
    {  
        return new Material(Shader.Find("Unlit/Transparent Colored"));
    }

    
    /// <summary>
    /// Deals urls round-robin over the parallel slots: with 5 slots, urls 0 and 5 go to slot 0 and
    /// url 1 to slot 1; a batch of 3 leaves slots 3 and 4 empty, and those finish at once.
    /// </summary>
    public static void CacheImages(string[] urls,Action callback)
    {
        // An empty or null batch calls back immediately without starting coroutines.
        if (urls == null || urls.Length == 0) {
            callback();
            return;
        }
        // A newer batch replaces any earlier callback, which is then never called.
        m_cacheImageCallback = callback;

        Instance.StopCoroutine("_display");
        Instance.StopCoroutine("_cacheImages");

        
        int threadNumber = Instance.m_cacheThreadFinish.Length;

        for (int i = 0; i < threadNumber; i ++) {
            Instance.m_cacheThreadFinish[i] = false;
        }

        // The queues are rebuilt on every call, so URLs of an earlier batch still waiting in them
        // are dropped.
        Instance.m_cacheImageUrls = new Queue<string>[threadNumber];
        
        for (int i = 0; i < threadNumber; i ++) {
            Instance.m_cacheImageUrls[i] = new Queue<string>();
        }

        for (int i = 0; i < urls.Length; i ++) {
            Instance.m_cacheImageUrls[i % threadNumber].Enqueue(urls[i]);
        }
        
        for (int i = 0; i < threadNumber; i ++) {
            Instance.StartCoroutine("_cacheImages", i);
        }
    }

    void Update()
    {
        // Checked every frame; the callback runs on the first frame on which all slots report done
        // and is cleared so it fires only once.
        if (m_cacheImageCallback != null) {   
            for (int i = 0; i < m_cacheThreadFinish.Length; ++i) {
                if (m_cacheThreadFinish[i] == false) {
                    return;
                }
            }
            m_cacheImageCallback();
            m_cacheImageCallback = null;
        }
    }

    /// <summary>
    /// Fetches the URLs of one slot one after another while the other slots run alongside; failed
    /// downloads are skipped without a retry, and the slot's flag is set once its queue is empty.
    /// </summary>
    private IEnumerator _cacheImages(int threadIndex)
    {
        Queue<string> queue = m_cacheImageUrls[threadIndex];
        while (queue.Count > 0) {
            string url = queue.Dequeue();
            if (string.IsNullOrEmpty(url) == false) {
                if (m_cachedTexture.ContainsKey(url) == false) {
                    string fileName = getName(url);
                    if (localFileHashList.Contains(fileName) == false) {
                        using (WWW www = new WWW(url)) {
                            yield return www;
                            if (www.error == null && m_cachedTexture.ContainsKey(url) == false) {
                                m_cachedTexture.Add(url, saveFile(url, www.texture));
                            }
                        }
                    }
                    else {
                        m_cachedTexture.Add(url, loadLocalFile(url));
                    }
                }
            }
        }
        m_cacheThreadFinish[threadIndex] = true;
    }

    /// <summary>
    /// The MD5 of the URL serves both as the file name on disk and as the entry in
    /// localFileHashList.
    /// </summary>
    private string getName(string url)
    {
        return Util.MD5(url);
    }
    private string getPath(){                
        // Application.temporaryCachePath is read once and reused for later calls.
        if (m_appTempCachePath == null) {
            m_appTempCachePath = Application.temporaryCachePath;
        }
        string p = m_appTempCachePath + "/fb_photo_cache/";
        // Creates the folder on demand, so every caller can rely on it existing.
        if (!Directory.Exists(p)) {
            Directory.CreateDirectory(p);
        }
        return p;
    }
    public Texture2D loadLocalFile(string url){        
        // Expects the file to exist; _display and _cacheImages only call this when the name is in
        // localFileHashList.
        FileStream fileStream = File.OpenRead(getPath() + getName(url));
        byte[] data = new byte[fileStream.Length];
        fileStream.Read(data, 0, (int)fileStream.Length);
        fileStream.Close();
        Texture2D tex = new Texture2D(IMAGE_WIDTH, IMAGE_HEIGHT, TextureFormat.ARGB32, false, false);
        tex.LoadImage(data);
        return tex;
    }
    
    /// <summary>
    /// Writes the PNG only when the name is not listed and no file exists; in every case it returns
    /// the texture it was given, which becomes the cached entry.
    /// </summary>
    public Texture2D saveFile(string url, Texture2D tex)
    {        
        string name = getName(url);
        
        string path = getPath() + name;
        if (localFileHashList.Contains(name) == false) {
            byte[] bytes = tex.EncodeToPNG();
            if (File.Exists(path) == false) {
                FileStream fileStream = File.Open(path, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(fileStream);
                writer.Write(bytes);
                fileStream.Close();
                
                localFileHashList.Add(path);
            }
        }
        return tex;
    }
}
