/*
 * Provides one persistent web helper object. It sends form posts and JSON receipt posts as
 * coroutines that poll a WWW request each frame and report through a callback. It also reads the
 * Android device id and estimates server time. CreateInstance builds the object from a prefab,
 * Awake keeps it across scene loads, and Update adds up the real time that GetServerTime adds to
 * its last fetched time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

public class EAWWW : MonoBehaviour
{
    /// <summary>
    /// Seconds a fetched server time stays reusable.
    /// </summary>
    const int UPDATE_SERVER_TIME = 300;

    private bool isInit = false;

    private static EAWWW s_instance;
    public static EAWWW instance
    {
        get 
        {
            if(s_instance == null)
            {
                CreateInstance();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// If the prefab carries no EAWWW component, s_instance stays null.
    /// </summary>
    public static void CreateInstance()
    {
        if(s_instance == null)
        {
            GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, "EA/EAWWW");
            GameObject obj = Instantiate(prefab);
            s_instance = obj.GetComponent<EAWWW>();
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Only sets the flag; it has no other effect.
    /// </summary>
    public void init()
    {
        if(!isInit)
        {
            isInit = true;
        }
    }

    /// <summary>
    /// Seconds since the last successful time fetch, built from RealTime.deltaTime.
    /// </summary>
    private float m_elTime;
    void Update()
    {
        m_elTime += RealTime.deltaTime;
    }

    /// <summary>
    /// Uses Android JNI to read the secure android_id setting through the current activity's
    /// content resolver.
    /// </summary>
    public string GetDeviceID()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        return secure.CallStatic<string>("getString", contentResolver, "android_id");
    }

    public void Send(string url, WWWForm form, Action<bool, string> finishedCallback)
    {
        StartCoroutine(GetText(url, form, finishedCallback));
    }

    /// <summary>
    /// Checks the request once per frame until it is done; on error the callback gets (false,
    /// null), otherwise (true, text).
    /// </summary>
    IEnumerator GetText(string url, WWWForm form, Action<bool, string> callback)
    {
        WWW web = new WWW(url, form);
        do
        {
            yield return null;
        } while (!web.isDone);

        if(web.error != null)
        {
            Debug.LogError("web.error=" + web.error);
            if(callback != null)
                callback(false, null);
            yield break;
        }

        if(callback != null)
            callback(true, web.text);
    }

    private Action<bool, string> m_finishedCallback;
    private DateTime m_serverTime = DateTime.MinValue;
	/// <summary>
	/// Returns DateTime.MinValue when there is no network, the request throws WebException, or the
	/// status is not OK. Within 300 s of a fetch it returns the cached time plus elapsed seconds,
	/// for example 12:00:00 with m_elTime 42.5 gives 12:00:42.5. Otherwise it makes a blocking
	/// request, parses the Date header, and resets the cache and timer.
	/// </summary>
	public DateTime GetServerTime () 
    {
		if (Application.internetReachability == NetworkReachability.NotReachable) 
        {
			return DateTime.MinValue;
		}
        if (DateTime.MinValue < m_serverTime && UPDATE_SERVER_TIME > m_elTime) 
        {
			return m_serverTime.AddSeconds (m_elTime);
		}
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create ("http://www.google.com");
        HttpWebResponse response;
        try
        {
            response = (HttpWebResponse)request.GetResponse ();
        }
        catch (WebException)
        {
            return DateTime.MinValue;
        }
        if (response.StatusCode == HttpStatusCode.OK) 
        {
            DateTime time = Convert.ToDateTime (response.Headers.Get("Date"));
            m_serverTime = time;
            m_elTime = 0;
            return time;
        }
        return DateTime.MinValue;
    }

    public void SendReceipt(string productId, string token,Action<bool, string> callback)
    {
        StartCoroutine(GetTextReceipt(productId, token, callback));
    }
    
    /// <summary>
    /// Posts a JSON object of package name, product id and token, with Content-Type set to JSON in
    /// the headers taken from an empty form. On error the callback still gets the response text,
    /// with false.
    /// </summary>
    IEnumerator GetTextReceipt(string productId, string token, Action<bool, string> callback)
    {
        var form = new WWWForm();
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("packageName","com.lorneren.games.YourAnimal");
        dict.Add("productId",productId);
        dict.Add("token",token);
        var body = MiniJSON.Json.Serialize(dict);
      
        var data = System.Text.Encoding.UTF8.GetBytes(body as string);
        var headers = new Dictionary<string, string>();
        headers = form.headers;
        headers["Content-Type"] = "application/json";
       
        WWW web = new WWW("http://203.0.113.23:8080/checkreceipt/checkReceipt", data, headers);

        do
        {
            yield return null;
        } while (!web.isDone);
        
        
        if(web.error != null)
        {
            Debug.LogError("web.error=" + web.error);
            
            if(callback != null)
                callback(false, web.text);
            
            yield break;
        }

        if(callback != null)
            callback(true, web.text);
    }
}
