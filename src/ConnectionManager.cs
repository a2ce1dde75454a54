/*
 * Sends GET requests through BestHTTP to one of two server base URLs and routes each response back
 * to a ResponseCallBack. SendBaseMessage records the callback under the full request URL.
 * OnRequestFinished looks it up by the finished request's URI, decrypts config responses and
 * parses the text with SimpleJSON. It then calls back with the original parameters and the parsed
 * response. Server time is kept as a value plus the local realtime at which it was set.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;
using System.Collections;

public class ConnectionManager
{
    public delegate void ResponseCallBack(JSONNode requestData, JSONNode responseData);

    private class RequestServerData
    {
        public JSONNode requestData;
        public ResponseCallBack callBack;
    }

    private static ConnectionManager s_pInstance = null;

    private long m_currentServerTime;
    private float currentServerTimeAt;
    private string _serverNorbeVexUrl = "http://api.example";
    private string _serverAliYuncsUrl = "https://storage.example";
    private string _serverPort = "809";
    private Dictionary<string, RequestServerData> _callBackList = new Dictionary<string, RequestServerData>();


    public static ConnectionManager Instance {
        get {
            if (s_pInstance == null) {
                s_pInstance = new ConnectionManager();
            }
            return s_pInstance;
        }
    }

    private string getServerURL(string msgType)
    {
        // Message types containing the CONFIG name go to the storage URL and all others to the API
        // URL, with a slash added before the path is appended.
        string url = _serverAliYuncsUrl;
        if (msgType.Contains(Protocol.CONFIG))
        {
            url = _serverAliYuncsUrl;
        }
        else
        {
            url = _serverNorbeVexUrl;
        }
        return url + "/";
    }
     
    private void SendBaseMessage(string msgType, Dictionary<string, string> body, ResponseCallBack callBack = null)
    {
        string serverUrl = getServerURL(msgType) + msgType;
        // Parameters travel as a JSON body on a GET request.
        HTTPRequest request = new HTTPRequest(new System.Uri(serverUrl), HTTPMethods.Get, OnRequestFinished);
        JSONNode requestData = null;
        if (body != null)
        {
            requestData = new JSONClass();
            foreach (var item in body)
            {
                requestData[item.Key] = item.Value;
            }

            request.RawData = System.Text.Encoding.UTF8.GetBytes(requestData.ToString());
        }


        if (callBack != null)
        {
            RequestServerData reqData = new RequestServerData();
            reqData.requestData = requestData;
            reqData.callBack = callBack;
            // Callbacks are keyed by URL alone, so a second request of the same type made before
            // the first returns replaces the first's callback.
            _callBackList[serverUrl] = reqData;
        }
        request.ConnectTimeout = System.TimeSpan.FromSeconds(8);
        request.AddHeader("Content-Type", "application/json");
        request.Send();
    }

    private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        string reqUrl = request.Uri.AbsoluteUri;
        RequestServerData data = null;
        _callBackList.TryGetValue(reqUrl, out data);
        // A null response, as on failure or timeout, calls back with two nulls.
        if (response == null)
        {
            if (data != null)
            {
                data.callBack(null, null);
            }
        }
        else
        {
            string responseData = response.DataAsText;
 
            if (reqUrl.Contains(Protocol.CONFIG))
            {
                responseData = SOLTEBEX_Decrypt.decrypt(response.DataAsText);
            }
            else
            { 
                // Logs only the last path segment with its slash, e.g. /cxServertime for
                // SERVER_TIME.
                int idx = reqUrl.LastIndexOf("/");
                string partUrl = reqUrl.Substring(idx);
                DebugUI.instance.LogMessage( partUrl + " response = " + responseData);
            }
            JSONNode resp = JSON.Parse(responseData);
            if (data != null)
            {
                data.callBack(data.requestData, resp);
            }
        }
    }

    public void InitServerConfig()
    {
        GlobalBehaviour.Instance.StartCoroutine(OnLoadConfigComplete());
    }


    IEnumerator OnLoadConfigComplete()
    {
        string path = Application.streamingAssetsPath + "/config.json";
        WWW www = new WWW(path);
        yield return www;
       
        string configText =  www.text;

        JSONNode json = JSON.Parse(configText);

        // Requests sent before this coroutine finishes still use the default API URL.
        _serverNorbeVexUrl = json["server"];

        GlobalConfig.Instance.version = json["version"];
        GlobalConfig.Instance.InitData(json);
        Debug.Log(GlobalConfig.Instance.version);
    }


    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="msgType">请求类型.</param>
    /// <param name="callBack">返回函数.</param>
    public void SendHttpRequest(string msgType, ResponseCallBack callBack = null)
    {
        SendBaseMessage(msgType, null, callBack);
    }




    /// <summary>
    /// 发送请求
    /// </summary>
    /// <param name="msgType">请求类型.</param>
    /// <param name="callBack">返回函数.</param>
    public void SendParamsHttpRequest(string msgType, string[] key, string[] value, ResponseCallBack callBack = null)
    {

        Dictionary<string, string> parames = new Dictionary<string, string>();
        // Pairs key[i] with value[i]; value must be at least as long as key, and a repeated key
        // makes Dictionary.Add throw.
        for (int i = 0; i < key.Length; i++)
        {
            parames.Add(key[i], value[i]);
        }
        SendBaseMessage(msgType, parames, callBack);
    }

    /// <summary>
    /// 向后台获取服务器时间
    /// </summary>
    public void GetServerTime()
    {
        SendHttpRequest(Protocol.SERVER_TIME, OnGetServerTimeResponse);
    }

    private void OnGetServerTimeResponse(JSONNode req, JSONNode resp)
    {
        if (resp != null)
        {
            currentServerTime = long.Parse(resp["servertime"]);
        }
        else
        {
            // A null response retries at once, with no delay or limit, until a time arrives.
            GetServerTime();
        }
    }


    /// <summary>
    /// Checks only whether the device has some network route, not whether either server answers.
    /// </summary>
    public bool IsConnected()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }
        return false;
    }


    // base time get from server.
    public long currentServerTime
    {
        get
        {
            // Adds whole seconds of local realtime since the last set: set to 1000 at realtime
            // 5.0, it reads 1007 at 12.7 because the cast truncates 7.7.
            return m_currentServerTime + (long)(Time.realtimeSinceStartup - currentServerTimeAt);
        }

        set
        {
            m_currentServerTime = value;
            currentServerTimeAt = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Treats the stamp as seconds; 90 gives a span of 1 minute 30 seconds.
    /// </summary>
    public System.TimeSpan GetServerDateTime(long timeStamp)
    {
        return new System.TimeSpan(timeStamp * System.TimeSpan.TicksPerSecond);
    }

}
