/*
 * Sends HTTP requests to the game's API and asset hosts through Unity's WWW class, and drives each
 * one frame by frame inside a coroutine. RequestAPI and LoadImage build the URL and form, then
 * start Request. Request polls the WWW, stores any Set-Cookie through CookieManager, and on a
 * timeout or a 502/503 retries by starting a fresh copy of itself with a lower count.
 * ReqesutAPISuccess deserializes API responses into the caller's model type and raises the
 * maintenance flag. A second path, RequestAPIImpl_New with Request_New, reports every outcome to
 * one completion delegate and turns failures into client-side error models.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Drarivan;
using Drarivan.Models;
using Drarivan.Networking;

public class HTTPRequest2 : Singleton<HTTPRequest2>
{

    /// <summary>
    /// Default attempt budget for Request_New; RequestAPIImpl_New passes its own value of 10
    /// instead.
    /// </summary>
    private const int DEFAULT_REQUEST_NUM = 10;
    /// <summary>
    /// Counts consecutive getservertime requests that ran out of attempts in Request; it is reset
    /// by a successful getservertime response and when it reaches REQ_RETRY.
    /// </summary>
    private int server_time_retry = 0; //serverタイムのリトライ回数

    /// <summary>
    /// Seconds one attempt may run before it counts as timed out; it is accumulated from
    /// Time.deltaTime, so it follows Time.timeScale and does not advance while timeScale is 0.
    /// </summary>
    [SerializeField]
    float REQ_TIMEOUT = 5.0f;
	[SerializeField]
	float REQ_SENDTIME = 1.0f;
    /// <summary>
    /// Number of exhausted getservertime requests tolerated before the no-network dialog; with 2,
    /// the third exhausted request in a row shows it.
    /// </summary>
    int REQ_RETRY = 2;
    /// <summary>
    /// Pause in seconds before a retry attempt is started, in both Request and Request_New.
    /// </summary>
    [SerializeField]
    float RETRY_WAIT = 1.0f;
    /// <summary>
    /// Attempt budget for LoadImage; Request decrements before testing, so 10 gives ten attempts in
    /// all.
    /// </summary>
    [SerializeField]
    int MAX_RETRY = 10;

    /// <summary>
    /// Maps an asset-name prefix to its image subdirectory for GetAssetDir; no key is a prefix of
    /// another, so at most one entry can match a name.
    /// </summary>
    private readonly Dictionary<string, string> m_RoutingRules = new Dictionary<string, string>()
    {
        { "w_", "weapon" },
        { "b_", "body" },
        { "h_", "head" },
        { "a_", "accessory" },
        {"i_", "item" },
        { "ParameterIndex", "ai" },
    };

    /// <summary>
    /// Held by RequestAPIImpl_New while it starts its coroutine.
    /// </summary>
    private Object m_CriticalSection = new Object();
    
    private enum REQ_TYPE
    {
        API,
        IMG,
        ASSET_BUNDLE,
    }
    
    /// <summary>
    /// Called by Request with the finished WWW, and only when it completed without an error.
    /// </summary>
    delegate void RequestSuccess(WWW ret);

    /// <summary>
    /// Classification returned by ParseError; NONE also covers errors it does not recognise, and
    /// TIME_OUT is what 502 and 503 map to, not only real timeouts.
    /// </summary>
    private enum ERROR_TYPE
    {
        NONE,
        FATAL, //復帰不可なエラー
        TIME_OUT,
    }

    /// <summary>
    /// Completion callback of Request_New; it receives the WWW and the final classification whether
    /// the request succeeded or not.
    /// </summary>
    delegate void RequestCompleted(WWW ret, ERROR_TYPE errorType);

    /// <summary>
    /// Hands setup to HandleOpenInviteWeb, whose static flag keeps it from acting more than once
    /// per run.
    /// </summary>
    protected override void Initialize()
    {
        HandleOpenInviteWeb();
    }

    /// <summary>
    /// The form carries only the native version code as apv; retryCount 1 gives a single attempt,
    /// so a timeout goes straight to failure handling.
    /// </summary>
    public void RequestAPI<T>(string api, APISuccess<T> successCallBack, System.Action failedCallBack = null, string errorMsg = null, bool NetworkConnectFlag = true) where T : BaseModel<T>, new()
    {
        if (DebugFunction.m_LogNetwork)
        {
            Debug.Log("[Network] api=" + api);
        }

        WWWForm form = new WWWForm();
    	form.AddField("apv", NetworkNative.getNativeVersionCode());

        var url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/ajax" + api;
        Debug.Log("[Network]url :" + url);
        StartCoroutine(Request<T>(REQ_TYPE.API, url, form, (WWW www) => ReqesutAPISuccess<T>(www, successCallBack), failedCallBack, 1, errorMsg, NetworkConnectFlag));
	}

    /// <summary>
    /// Same as the overload above, but the form holds the postData pairs instead of apv; the
    /// version still travels in the X-Apv header from CreateHeader. postData must not be null,
    /// since its Keys are enumerated.
    /// </summary>
    public void RequestAPI<T>(string api, Dictionary<string, string> postData, APISuccess<T> successCallBack, System.Action failedCallBack = null, string errorMsg = null, bool NetworkConnectFlag = true) where T : BaseModel<T>, new()
    {
        if (DebugFunction.m_LogNetwork)
        {
            string strParams = string.Empty;
            strParams += "api=" + api;
            strParams += ", postData=" + DebugFunction.GetMapString(postData);
            Debug.Log("[Network]" + strParams);
        }

        WWWForm form = new WWWForm();

        foreach (string key in postData.Keys)
        {
            form.AddField(key, postData[key]);
        }

        var url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/ajax" + api;
        StartCoroutine(Request<T>(REQ_TYPE.API, url, form, (WWW www) => ReqesutAPISuccess<T>(www, successCallBack), failedCallBack, 1, errorMsg, NetworkConnectFlag));
    }

    /// <summary>
    /// An empty body or "[]" gives a default-constructed model. Login and UserMaintenance are
    /// parsed exactly as received. Every other type first goes through Regex.Unescape, which
    /// resolves escape sequences in the text before it is deserialized.
    /// </summary>
    void ReqesutAPISuccess<T>(WWW www, APISuccess<T> successCallBack) where T : BaseModel<T>, new()
    {
        string responseStr = www.text;
        T res;
        if (responseStr == "[]" || string.IsNullOrEmpty(responseStr))
        {
            res = new T();
        }
        else if (typeof(T) != typeof(FriendIslandGetIslandModel) &&
                 typeof(T) != typeof(IslandPartialModel) &&
                 typeof(T) != typeof(FriendIslandPartialModel) &&
                 typeof(T) != typeof(MissionReceiveModel) &&
                 typeof(T) != typeof(Drarivan.Models.Login) &&
                 typeof(T) != typeof(Drarivan.Models.UserMaintenance) &&
                 typeof(T) != typeof(ServerParameterModel) )
        {
            string tmp2 = Regex.Unescape(responseStr);

            res = JSONSerializer.Deserialize<T>(tmp2);
        }
        else if(typeof(T) != typeof(Drarivan.Models.Login) && typeof(T) != typeof(Drarivan.Models.UserMaintenance))
        {
            string tmp2 = Regex.Unescape(responseStr);
            res = Drarivan.JSONSerializer.Deserialize<T>(tmp2);
        }
        else
        {
            res = Drarivan.JSONSerializer.Deserialize<T>(responseStr);
        }
        // A model whose m flag is set switches the game into maintenance state before the caller
        // sees the result; a null result is still passed on to successCallBack.
        if (res != null)
        {
            if (res.m == true)
            {
                SaveDataMaintenance.nowMaintenance = true;
            }
        }

        successCallBack(res);
    }

    /// <summary>
    /// Images come from the asset host under /images/ as a GET request (null form), with up to
    /// MAX_RETRY attempts.
    /// </summary>
    public void LoadImage(string imagePath, ImageSuccess successCallBack = null, System.Action failedCallBack = null)
    {
        string url = Credentials.Instance.assetScheme + "://" + Credentials.Instance.assetHost + "/images/" + imagePath;
        StartCoroutine(Request<object>(REQ_TYPE.IMG, url, null, (WWW www) => LoadImageSuccess(www, successCallBack), failedCallBack, MAX_RETRY));
    }

    /// <summary>
    /// Calls back only when the download produced a texture and a callback was given; the second
    /// callback argument is null here.
    /// </summary>
    void LoadImageSuccess(WWW www, ImageSuccess successCallBack)
    {
        if (www.texture != null && successCallBack != null)
        {
            successCallBack(www.texture, null);
        }
    }
    
    /// <summary>
    /// Runs one attempt: it starts the WWW, shows the connecting panel according to
    /// NetworkConnectFlag, then checks the WWW once per frame. On a 502/503 or a timeout it waits
    /// RETRY_WAIT and starts a new copy with the decremented retryCount, which forces the panel on.
    /// When attempts run out, or the error is fatal, it hides the panel and hands over to
    /// ShowErrorDialog. Example: retryCount 3 gives attempts at 3, 2 and 1, and the third failure
    /// is final.
    /// </summary>
    IEnumerator Request<T>(REQ_TYPE reqType, string url, WWWForm form, RequestSuccess successCallBack, System.Action failedCallBack, int retryCount = 1, string errorMsg = null, bool NetworkConnectFlag = true)
	{
		Dictionary<string, string> header = CreateHeader(reqType);
        WWW con;
        // A form makes this a POST of its encoded fields; without one the WWW issues a GET.
        if (form != null)
        {
            con = new WWW(url, form.data, header);
        }
        else
        {
            con = new WWW(url, null, header);
        }

        UIController.SetNetworkConnectPanel(NetworkConnectFlag);

        float t = 0f;
        while (true)
        {
            // The error is checked before isDone, so a completed request that carries an error
            // never reaches the success branch.
            if (con.error != null)
            {
                Debug.LogError("Request Error : " + con.error + ", url: " + url);
                ERROR_TYPE errorType = ParseError(con.error);
                if (errorType == ERROR_TYPE.FATAL)
                {
                    Debug.LogError("Fatal Error : " + url);
                    UIController.SetNetworkConnectPanel(false);
                    ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
                    yield break;
                }
                else if (errorType == ERROR_TYPE.TIME_OUT)
                {
                    if (--retryCount > 0)
                    {
                        yield return new WaitForSeconds(RETRY_WAIT);
                        Debug.Log("Retry Request");
                        StartCoroutine(Request<T>(reqType, url, form, successCallBack, failedCallBack, retryCount, errorMsg, true));
                        yield break;
                    }
                    else
                    {
                        Debug.LogError("Timeout by Status Code");
                        UIController.SetNetworkConnectPanel(false);
                        ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
                        yield break;
                    }
                }
                else
                {
                    // An error that ParseError leaves unclassified is only logged. While it stays
                    // set, the loop keeps skipping the success branch until REQ_TIMEOUT, then
                    // takes the timeout path below.
                    Debug.LogError("Unknown error: " + con.error);
                }
            }
            else if (con.isDone)
            {
                // A successful server-time response clears the run of failures counted in
                // server_time_retry.
                if (url.Contains("getservertime"))
                {
                    server_time_retry = 0;
                }

                UIController.SetNetworkConnectPanel(false);

                // Cookieの場合は保存しておく
                if (con.responseHeaders.ContainsKey("SET-COOKIE"))
                {
                    // The raw Set-Cookie value is stored only if CookieManager accepts its format;
                    // CreateHeader sends the stored cookie with later requests.
                    string strRawCookie = UnityWWWCookies.GetRawCookieString(con);
                    if (CookieManager.IsValidCookie(strRawCookie))
                        CookieManager.SetCookie(strRawCookie);
                }
                
                successCallBack(con);
                yield break;
            }

            t += Time.deltaTime;
            // Example with REQ_TIMEOUT 5: at 60 frames per second the attempt times out after
            // about 300 frames.
            if (t >= REQ_TIMEOUT)
            {
                if (--retryCount > 0)
                {
                    yield return new WaitForSeconds(RETRY_WAIT);
                    Debug.Log("Retry Request + Left " + retryCount);
                    StartCoroutine(Request<T>(reqType, url, form, successCallBack, failedCallBack , retryCount, errorMsg, true));
                    yield break;
                }
                else
                {
                    Debug.LogError("TimeOut: url=" + url);
                    UIController.SetNetworkConnectPanel(false);
                    // Exhausted server-time requests show no error dialog and do not invoke
                    // failedCallBack. They feed server_time_retry instead: with REQ_RETRY 2 the
                    // counter goes from 0 to 1 to 2, and the third exhausted request opens the
                    // no-network dialog and resets the counter.
                    if (url.Contains("getservertime"))
                    {
                        if (server_time_retry >= REQ_RETRY)
                        {
                            server_time_retry = 0;
                            WebRequest.sInstance.ShowNoNetworkDialog();
                        }
                        else
                        {
                            server_time_retry++;
                        }
                    }
                    else
                    {
                        ShowErrorDialog<T>(reqType, failedCallBack, errorMsg);
                    }
                    yield break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only API requests react to a final failure. If errorMsg is set, failedCallBack is handed to
    /// an OK dialog showing that text; if not, failedCallBack runs at once. Image and asset-bundle
    /// requests, or a null failedCallBack, end with nothing shown.
    /// </summary>
    void ShowErrorDialog<T>(REQ_TYPE reqType, System.Action failedCallBack, string errorMsg = null)
    {
        switch (reqType)
        {
            case REQ_TYPE.API:
                if (failedCallBack != null)
                {
                    if (errorMsg != null)
                    {
                        UIController.OpenOkDialogStartCoroutine(string.Empty, errorMsg, failedCallBack, null, true, false);
                    }
                    else
                    {
                        failedCallBack();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Builds the headers sent with each request: the stored cookie, Accept-Language ja on Japanese
    /// systems and en otherwise, and the native version code as X-Apv.
    /// </summary>
    Dictionary<string, string> CreateHeader(REQ_TYPE reqType)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();

        headers.Add("Cookie", CookieManager.GetCookie());

        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            headers.Add("Accept-Language", "ja");
        }
        else
        {
            headers.Add("Accept-Language", "en");
        }

        headers.Add("X-Apv", string.Empty + NetworkNative.getNativeVersionCode());

        if (DebugFunction.m_LogAPIResponse)
        {
            Debug.Log("[Network]HTTPRequest2.CreateHeader: GetCookie=" + CookieManager.GetCookie());

            string str = "[Network]HTTPRequest2.CreateHeader: header=" + DebugFunction.GetMapString(headers);
            Debug.Log(str);
        }

        return headers;
    }

    /// <summary>
    /// Classifies an error by searching its text for status codes anywhere in it. 500, 404 and 403
    /// are fatal; 502 and 503 are retryable as TIME_OUT; anything else, including Request_New's
    /// SelfTimeOut marker, is NONE. The checks run in that order, so text containing both 500 and
    /// 503 counts as fatal.
    /// </summary>
    ERROR_TYPE ParseError(string error)
    {
        if (error.Contains("500") || error.Contains("404") || error.Contains("403"))
        {
            Debug.LogError(error);
            return ERROR_TYPE.FATAL;
        }

        if (error.Contains("502") || error.Contains("503"))
        {
            Debug.LogError(error);
            return ERROR_TYPE.TIME_OUT;
        }

        Debug.Log(error);
        
        return ERROR_TYPE.NONE;
    }

    /// <summary>
    /// Returns the directory of the matching prefix, so w_sword gives weapon, or an empty string
    /// when none matches.
    /// </summary>
    string GetAssetDir(string assetName)
    {
        foreach (var prefix in this.m_RoutingRules.Keys)
        {
            if (assetName.StartsWith(prefix))
                return this.m_RoutingRules[prefix];
        }
        return string.Empty;
    }

    string GetImageAssetURL(string imageName, int version)
    {
        string suffix = string.Empty;
        string versionQuery = string.Empty;
        if (!string.IsNullOrEmpty(imageName) && !imageName.EndsWith(".png") && !imageName.EndsWith(".jpg"))
        {
            suffix = ".png";
        }
        if (version >= 0)
        {
            versionQuery = "?v=" + version.ToString();
            suffix += versionQuery;
        }

        string dir = GetAssetDir(imageName) + "/";
        // No prefix matched, so the image sits directly under assets/img/ without an empty path
        // segment.
        if (dir == "/")
        {
            dir = string.Empty;
        }

        string url = string.Join("/", new string[]
        {
            Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost,
            "assets/img/" + dir + imageName + suffix
        });
        if (ImageCache.URLisCached(url))
        {
            return ImageCache.URLToFileUrl(url);
        }
        Debug.Log(url);
        return url;
    }

    /// <summary>
    /// With no network reachability, it reports a client error to oncomplete at once and sends no
    /// request. Otherwise Request_New runs with 10 attempts and no initial delay, and its
    /// completion becomes either the parsed model or a client error model. The lock covers only the
    /// starting of the coroutine.
    /// </summary>
    private void RequestAPIImpl_New<T>(string api, WWWForm form, APISuccess<T> oncomplete, bool use_ssl = false)
        where T : BaseModel<T>, new()
    {
        // Internet Access is Not Enable
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            T errorRes1 = CreateClientErrorResponse<T>(ErrorCode.ERR_UNKNOWN, "NETWORK_ERROR_FATAL");
            oncomplete(errorRes1);
            return;
        }

        const int TX_RETRY = 10;
        string url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/ajax" + api;
        lock (this.m_CriticalSection)
        {
            StartCoroutine(this.Request_New<T>(REQ_TYPE.API, url, form,
                (WWW ret, ERROR_TYPE errorType) => // completed
                {
                    // A final self-timeout arrives classified as NONE, so the isDone and WWW error
                    // checks are what decide whether the attempt really succeeded.
                    if (ret.isDone && errorType == ERROR_TYPE.NONE && ret.error == null)
                    {
                        this.ReqesutAPISuccess<T>(ret, oncomplete);
                    }
                    else
                    {
                        T errorRes = null;
                        errorRes = CreateClientErrorResponse<T>(ErrorCode.ERR_UNKNOWN, "NETWORK_ERROR_FATAL");
                        oncomplete(errorRes);
                    }
                    if (ret != null)
                    {
                        // The WWW is disposed once the result has been handed on to oncomplete.
                        ret.Dispose();
                        ret = null;
                    }
                },
                TX_RETRY, 0.0f));
        }
    }

    /// <summary>
    /// Waits delay seconds, then runs one attempt with requestNum already decremented, so
    /// requestNum counts attempts including this one: 10 gives ten attempts. An attempt that
    /// exceeds REQ_TIMEOUT is marked SelfTimeOut. Only errors that ParseError classes as NONE are
    /// retried, meaning self-timeouts and unrecognised errors; the recognised codes, 502 and 503
    /// included, end at once through oncomplete.
    /// </summary>
    private IEnumerator Request_New<T>(
        REQ_TYPE reqType,
        string url,
        WWWForm form,
        RequestCompleted oncomplete,
        int requestNum = DEFAULT_REQUEST_NUM,
        float delay = 0f)
        where T : BaseModel<T>, new()
    {
        yield return new WaitForSeconds(delay);

        --requestNum;

        // The using block disposes this attempt's WWW when the coroutine ends, including after it
        // hands a retry to a new coroutine.
        using (WWW con = new WWW(url, form == null ? null : form.data, this.CreateHeader(reqType)))
        {
            float t = 0f;
            while (true)
            {
                // Once the time limit has passed, the timeout marker replaces any real WWW error.
                string error = con.error;
                if (t >= REQ_TIMEOUT)
                {
                    error = "SelfTimeOut";
                }

                if (error != null)
                {
                    ERROR_TYPE errorType = this.ParseError(error);
                    Debug.LogError("NetworkError [" + errorType + "][" + error + "] " + "(" + requestNum + ")" + t.ToString("F3") + " " + url);
                    if (this.DoRetry(errorType) && requestNum > 0)
                    {
                        yield return new WaitForSeconds(this.RETRY_WAIT);
                        StartCoroutine(this.Request_New<T>(reqType, url, form, oncomplete, requestNum));
                        yield break;
                    }
                    oncomplete(con, errorType);
                    yield break;
                }
                else if (con.isDone)
                {
                    // Cookieの場合は保存しておく
                    if (con.responseHeaders.ContainsKey("SET-COOKIE"))
                    {
                        string strRawCookie = UnityWWWCookies.GetRawCookieString(con);
                        if (CookieManager.IsValidCookie(strRawCookie))
                            CookieManager.SetCookie(strRawCookie);
                        else
                            Debug.LogError("is invalid cookie format\trowCookie=" + con.responseHeaders["SET-COOKIE"]);
                    }
                    oncomplete(con, ERROR_TYPE.NONE);
                    yield break;
                }
                t += Time.deltaTime;
                // Polls once per frame at end of frame, so t grows by one frame's deltaTime per
                // check.
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Builds a model that looks like a failed response: error holds the numeric code as text,
    /// followed by the text GameString gives for errorMessage.
    /// </summary>
    public static T CreateClientErrorResponse<T>(ErrorCode errorCode, string errorMessage) where T : BaseModel<T>, new()
    {
        T res = new T();
        res.error = new List<string>();
        res.error.Add(((int) errorCode).ToString());
        res.error.Add(GameString.GetString(errorMessage, false, true));
        return res;
    }

    private bool DoRetry(ERROR_TYPE errorType)
    {
        switch (errorType)
        {
            case ERROR_TYPE.NONE:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Static, so the invite check runs at most once per process, however many instances
    /// initialize.
    /// </summary>
    private static bool m_IsOpenedInviteWeb = false;

    /// <summary>
    /// Opens the friend-invite page at most once per install: the CHECK_FRIEND_INVITE_TOKEN
    /// preference is set before opening, and the page opens only for a first-active user with empty
    /// lt and pf preferences. Inside a hard-coded date range the whole check is skipped without
    /// consuming that preference, so it can still run outside the range.
    /// </summary>
    private static void HandleOpenInviteWeb()
    {
        if (m_IsOpenedInviteWeb)
            return;
        m_IsOpenedInviteWeb = true;
        bool openWebPageFlag = true;

        // 無条件遷移対応 (ここから)
        System.DateTime startTime;
        if (!System.DateTime.TryParse("2017-07-19", out startTime))
        {
            Debug.LogError("HandleOpenInviteWebparse error");
            return;
        }

        System.DateTime endTime;
        if (!System.DateTime.TryParse("2017-08-22", out endTime))
        {
            Debug.LogError("HandleOpenInviteWebparse error");
            return;
        }

        // DateTime.Now is local time, so the edges of the range follow the device's time zone.
        if (CommonFunction.InDateTimeRange(System.DateTime.Now, startTime, endTime))
        {
            Debug.Log("HandleOpenInviteWebSkipWebpage");
            openWebPageFlag = false;
        }

        // 無条件遷移対応 (ここまで)

        if (openWebPageFlag && PlayerPrefs.GetInt("CHECK_FRIEND_INVITE_TOKEN", 0) == 0)
        {
            PlayerPrefs.SetInt("CHECK_FRIEND_INVITE_TOKEN", 1);
            PlayerPrefs.Save();
            string lt = PlayerPrefs.GetString("lt", string.Empty);
            string plt = PlayerPrefs.GetString("pf", string.Empty);
            if (PrefsAccessor.GetFirstActive() && string.IsNullOrEmpty(lt) && string.IsNullOrEmpty(plt))
            {
                string url = Credentials.Instance.scheme + "://" + Credentials.Instance.apiHost + "/web/sns/c";
                Debug.Log("HandleOpenInviteWebOpenURL: " + url);
                Native.OpenURL(url);
            }
        }
    }
}
