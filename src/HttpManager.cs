/*
 * Runs HTTP requests one after another through a queue on a hidden, persistent GameObject. Get and
 * Post wrap their arguments in an HttpQueue, enqueue it and call doRequest, which starts the
 * _download coroutine unless one is already running. _download builds the WWW request with headers
 * from GetHeader, enforces a 40 second limit and maps failures to an HttpStatus. It stores any
 * Set-Cookie response header for later requests, calls the byte callback, then calls doRequest for
 * the next item. When the queue is empty, the manager destroys its GameObject, and the next call
 * creates a fresh one.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

public class HttpManager : MonoBehaviour
{

    /// <summary>
    /// Limit in milliseconds, measured from the start of the transfer rather than from enqueueing.
    /// </summary>
    public const int HttpTimeout = 40 * 1000;
    public const string TAG = "HttpManager";

    private static HttpManager m_instance;
    private bool m_isInit;

    #region enum | Get | Post
    public enum Method
    {
        Get,
        Post,
    }
    #endregion
    #region enum | HttpStatus | Definition No.
    /// <summary>
    /// Ok through ServerException use the HTTP status numbers, so they can be searched for in error
    /// text. Unknown and Timeout lie outside that range and mark local outcomes.
    /// </summary>
    public enum HttpStatus
    {
        Ok = 200,
        BadRequest = 400,
        Forbidden = 403,
        NotFound = 404,
        ServerException = 500,

        Unknown = 9999,
        Timeout = 10000,
    }
    #endregion
    #region delegate | CallbackByte | 콜백 리턴 값 Byte 
    public delegate void CallbackByte(HttpStatus status, byte[] data);
    #endregion
    #region delegate | CallbackString | 콜백 리턴 값 String
    public delegate void CallbackString(HttpStatus status, string data);
    #endregion

    #region class | HttpQueue | HttpQue 관리
    /// <summary>
    /// Holds one request. The two constructors set either a raw byte body or string parameters,
    /// never both.
    /// </summary>
    private class HttpQueue
    {
        private string m_url;
        private Method m_method;
        private CallbackByte m_callBackByte;
        private CallbackString m_callBackString;

        private Dictionary<string, string> m_param = null;
        private Dictionary<string, byte[]> m_paramBytes = null;
        private byte[] m_bytes = null;

        public long loadTime;
        public DateTime createTime;

        public HttpQueue(string url, byte[] param, Method method, CallbackByte callback)
        {
            m_url = url;
            m_bytes = param;
            m_method = method;
            m_callBackByte = callback;

            createTime = DateTime.Now;
            loadTime = 0;
        }

        public HttpQueue(string url, Dictionary<string,string> param, Method method, CallbackByte callback)
        {
            m_url = url;
            m_param = param;
            m_method = method;
            m_callBackByte = callback;

            createTime = DateTime.Now;
            loadTime = 0;
        }

        public string url { get { return m_url; } }
        public Method Method { get { return m_method; } }
        public CallbackByte callBackByte { get { return m_callBackByte; } }
        public CallbackString callBackString { get { return m_callBackString; } }
        public Dictionary<string, string> param { get { return m_param; } }
        public Dictionary<string, byte[]> paramBytes { get { return m_paramBytes; } }
        public byte[] bytes { get { return m_bytes; } }
    }
    #endregion
    // Singleton instance.
    public static HttpManager Instance
    {
        get
        {
            // Unity's boolean check also treats a destroyed manager as missing, so a new one is
            // created after doRequest destroys the old one. AddComponent already runs Awake, which
            // calls _init; the explicit call does nothing more because of m_isInit.
            if (!m_instance)
            {
                m_instance = new GameObject(TAG).AddComponent<HttpManager>();
                GameObject.DontDestroyOnLoad(m_instance);
                m_instance._init();
            }
            return m_instance;
        }
    }
    /// <summary>
    /// Posts data as the raw body with the headers from GetHeader. An empty array sends the request
    /// with no body and no custom headers.
    /// </summary>
    public static void Post(string url, byte[] data, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, data, Method.Post, callback));
        Instance.doRequest();
    }

    public static void Post(string url, Dictionary<string, string> param, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, param, Method.Post, callback));
        Instance.doRequest();
    }

    /// <summary>
    /// Parameters are appended to the URL as an escaped query string.
    /// </summary>
    public static void Get(string url, Dictionary<string, string> param, CallbackByte callback)
    {
        Instance.Enqueue(new HttpQueue(url, param, Method.Get, callback));
        Instance.doRequest();
    }


    /// <summary>
    /// Sends back the cookie stored from an earlier Set-Cookie response and declares a JSON body.
    /// Form posts replace this Content-Type.
    /// </summary>
    protected virtual Dictionary<string, string> GetHeader()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();

        if (PlayerPrefsManager.isValidCookieInfo())
        {
            headers.Add("COOKIE", PlayerPrefsManager.GetCookieInfo());
        }
        headers.Add("Content-Type", "application/json");

        return headers;
    }

    // temp
    private static string cookieInfo = string.Empty;

    private Queue<HttpQueue> m_downloadQueue;
    private HttpQueue m_currentQueue;

    bool m_isLoading = false;

    private void Enqueue(HttpQueue httpQueue)
    {
        m_downloadQueue.Enqueue(httpQueue);
    }

    private bool isLoading
    {
        get
        {
            return m_isLoading;
        }
        set
        {
            m_isLoading = value;
        }
    }

    /// <summary>
    /// Only one download runs at a time. With nothing queued, the manager removes itself, so no
    /// object lingers between batches.
    /// </summary>
    private void doRequest()
    {
        lock (this)
        {
            if (isLoading)
                return;

            if (m_downloadQueue.Count > 0)
            {
                m_currentQueue = m_downloadQueue.Dequeue();
                StartCoroutine(_download(m_currentQueue));
            }
            else
            {
                Destroy(this.gameObject);
                m_instance = null;
            }
        }
    }

    private IEnumerator _download(HttpQueue queue)
    {
        // Start time in milliseconds that the 40 second limit is measured from.
        queue.loadTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        string url = queue.url;
        isLoading = true;
        HttpStatus status = HttpStatus.Ok;

        WWW www = null;
        // Requests with a form or body go out as POST. A POST with neither parameters nor bytes
        // falls through to the GET branch.
        if (queue.Method == Method.Post && (queue.param != null || queue.paramBytes != null || queue.bytes != null))
        {
            WWWForm wwwForm = new WWWForm();
            if (queue.paramBytes != null)
            {
                foreach (KeyValuePair<string, byte[]> param in queue.paramBytes)
                {
                    wwwForm.AddBinaryData(param.Key, param.Value);
                }
            }
            if (queue.param != null)
            {
                foreach (KeyValuePair<string, string> param in queue.param)
                {
                    wwwForm.AddField(param.Key, param.Value);
                }
            }

            if (queue.bytes != null)
            {
                // An empty body uses the URL-only constructor, which performs a GET without the
                // custom headers.
                if (queue.bytes.Length == 0)
                {
                    www = new WWW(url);

                }
                else
                {
                    www = new WWW(url, queue.bytes, GetHeader());
                }
            }
            else
            {
                Log.i(Log.Category.Http, "[HttpManager->_download_7] queue:" + queue + " wwwForm.data : " + wwwForm.data + " Header : " + GetHeader());
                Dictionary<string, string> headers = GetHeader();
                // The form supplies its own Content-Type, urlencoded or multipart, which overrides
                // the JSON value from GetHeader.
                headers["Content-Type"] = wwwForm.headers["Content-Type"];
                www = new WWW(url, wwwForm.data, headers);
            }
        }
        else
        {
            // WWW for GET 
            if (queue.param != null)
            {
                foreach (KeyValuePair<string, string> param in queue.param)
                {
                    // Each pair is escaped and joined with ? for the first pair and & afterwards.
                    // For example, api/list with pairs k = a b then n = 1 becomes
                    // api/list?k=a%20b&n=1.
                    url += (url.Contains("?") ? "&" : "?") + Uri.EscapeDataString(param.Key) + "=" + Uri.EscapeDataString(param.Value);
                }
            }
            www = new WWW(url, null, GetHeader());
        }

        bool isTimeout = false;
        long now = 0;
        while (isTimeout == false && www.isDone == false)
        {
            now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            // Checked once per frame. After 40000 ms, the request is disposed and the loop ends.
            if (now - queue.loadTime > HttpTimeout)
            {
                www.Dispose();
                isTimeout = true;
            }
            yield return null;
        }

        bool error = false;

        if (isTimeout || www.error != null)
        {
            error = true;
            // A timeout uses the text Unknown, which contains none of the status numbers, so it
            // lands on Timeout. An error text naming 404, 400, 403 or 500 maps to that status. Any
            // other error leaves status at Ok while error is true.
            string errStr = isTimeout ? HttpStatus.Unknown.ToString() : www.error;
            if (errStr.Contains(((int)HttpStatus.NotFound).ToString()))
            {
                status = HttpStatus.NotFound;
            }
            else if (errStr.Contains(((int)HttpStatus.BadRequest).ToString()))
            {
                status = HttpStatus.BadRequest;
            }
            else if (errStr.Contains(((int)HttpStatus.Forbidden).ToString()))
            {
                status = HttpStatus.Forbidden;
            }
            else if (errStr.Contains(((int)HttpStatus.ServerException).ToString()))
            {
                status = HttpStatus.ServerException;
            }
            else if (isTimeout)
            {
                status = HttpStatus.Timeout;
            }
        }
        else
        {
            // The cookie is kept only from successful responses, and GetHeader sends it back on
            // later requests.
            if (www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                PlayerPrefsManager.SetCookieInfo(www.responseHeaders["SET-COOKIE"]);
            }
        }

        object data = null;

        if (queue.callBackByte != null)
        {
            if (!isTimeout)
                data = www.bytes;
            queue.callBackByte(status, (byte[])data);
        }
        else if (queue.callBackString != null)
        {
            if (!error)
                data = www.text;


            queue.callBackString(status, (string)data);
        }
        www.Dispose();

        isLoading = false;

        // Chaining here drains the queue and, once it is empty, destroys the manager.
        doRequest();
    }

    private void _init()
    {
        // Both Awake and Instance call this; the flag keeps the queue from being replaced once
        // requests may be in it.
        if (!m_isInit)
        {
            m_isInit = true;
            m_downloadQueue = new Queue<HttpQueue>();
        }
    }

    private void Awake()
    {
        _init();
    }

    public static void log(string prefix, string type, string log)
    {

    }
}
