/*
 * Queues HTTP requests described by C2SBaseProtocol messages and runs them one at a time against a
 * server URL. Send and SendExtral each build a Task and set its method, body and callbacks. They
 * then call Init to finish the URL query and append the task to taskList. Update advances only the
 * task QueuePeek returns. That task's own Update starts a UnityWebRequest on its first call, waits
 * on later calls, parses the reply with S2CBaseProtocol.Parse and runs the callbacks. The token
 * and secret fields are shared state that Init reads when it adds the token and checksum.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;



/// <summary>
/// Network manager.
/// </summary>
public class NetworkManager : Singleton<NetworkManager> 
{

    /// <summary>
    /// http request task type
    /// </summary>
    private enum TaskState
    {
        /// <summary>
        /// A task is IDLE until its request is sent, DOING while the request is in flight, and DONE
        /// once callbacks have run and the request is disposed.
        /// </summary>
        IDLE = 0,
        DOING = 1,
        DONE = 2
    }

    /// <summary>
    /// One queued request: its target URL, body, callbacks and the UnityWebRequest it owns.
    /// customTask marks tasks from SendExtral, which skip the token, the checksum, the onError
    /// call, error logging and the session checks.
    /// </summary>
    private class Task
    {
        public HttpType taskType;
        public string url;
        public WWWForm urlPara;
        public string protocol;
        public string protocolName;
        public string content;
        /// <summary>
        /// Only read for a POST from Send that is not the login call; when true, Init adds a
        /// checksum field built from content plus the manager's secret.
        /// </summary>
        public bool addChecksum;
        public Action<S2CBaseProtocol, string> onFinished = null;
        public Action<long, string> onError = null;

        /// <summary>
        /// Copied into UnityWebRequest.timeout, which counts seconds; Send and SendExtral overwrite
        /// it with their own argument, which also defaults to 10.
        /// </summary>
        public int timeout = 10;

        /// <summary>
        /// Request state.
        /// </summary>
        private TaskState state = TaskState.IDLE;

        /// <summary>
        /// The www request.
        /// </summary>
        private UnityWebRequest www;
        /// <summary>
        /// designation task type
        /// </summary>
        public bool customTask;



        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkManager.Task"/> class.
        /// </summary>
        /// <param name="protocol">Protocol.</param>
        /// <param name="protocolName">Protocol name.</param>
        public Task(string protocol, string protocolName, string param = "")
        {
            this.protocol = protocol;
            this.protocolName = protocolName;
            // Used by Send: the URL is the manager's host followed by the protocol path, so host
            // "H" and protocol "/gift/send" give "H/gift/send".
            this.url = string.Format("{0}{1}", NetworkManager.instance.host, protocol);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkManager.Task"/> class.
        /// </summary>
        /// <param name="url">URL.</param>
        ///
        public Task(string protocol, string protocolName, string url, Action<S2CBaseProtocol, string> onFinished, Action<long, string> onError)
        {
            // Used by SendExtral: the caller's full URL is taken as is and host is not used.
            this.url = url;
            this.protocol = protocol;
            this.protocolName = protocolName;
            this.onFinished = onFinished;
            this.onError = onError;
        }





        /// <summary>
        /// Must run once, after taskType, customTask, addChecksum, content and urlPara are set and
        /// before the first Update. It appends the query string to url, so each extra call would
        /// append another query.
        /// </summary>
        public void Init()
        {
            if (taskType == HttpType.GET)
            {
                WWWForm _form = new WWWForm();
                // On GET, the login call gets no query at all, so its urlPara is dropped too.
                if (this.protocol != "/session/login")
                {
                    // Tasks built by SendExtral carry no token.
                    if (!customTask)
                    {
                        _form.AddField("token", Singleton<NetworkManager>.Instance.token);
                    }
                    string _params = System.Text.Encoding.UTF8.GetString(_form.data);
                    // Form data is URL-encoded, so token "abc" turns ".../gift/send" into
                    // ".../gift/send?token=abc". Any urlPara fields are added after an "&".
                    url = string.Format("{0}?{1}", url, _params);

                    if (urlPara != null)
                    {
                        url = string.Format("{0}&{1}", url, System.Text.Encoding.UTF8.GetString(urlPara.data));
                    }
                }
            }
            else if (taskType == HttpType.POST)
            {
                WWWForm _form = new WWWForm();
                // POSTs from SendExtral get urlPara in the query but no token or checksum.
                if (customTask)
                {
                    string _params = System.Text.Encoding.UTF8.GetString(_form.data);
                    url = string.Format("{0}?{1}", url, _params);

                    if (urlPara != null)
                    {
                        url = string.Format("{0}&{1}", url, System.Text.Encoding.UTF8.GetString(urlPara.data));
                    }
                }
                else if (this.protocol != "/session/login")
                {
                    _form.AddField("token", Singleton<NetworkManager>.Instance.token);
                    if (addChecksum)
                    {
                        // The checksum covers the exact body string, so content must be final
                        // before Init runs.
                        _form.AddField("checksum", Sha1.HashEx(content + Singleton<NetworkManager>.Instance.secret));
                    }
                    string _params = System.Text.Encoding.UTF8.GetString(_form.data);
                    url = string.Format("{0}?{1}", url, _params);

                    if (urlPara != null)
                    {
                        url = string.Format("{0}&{1}", url, System.Text.Encoding.UTF8.GetString(urlPara.data));
                    }

                }
            }
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        public TaskState Update()
        {
            if (state == TaskState.IDLE)
            {
                // Only the part before '?' is logged, which keeps the token and checksum query out
                // of the log.
                UnityEngine.Debug.Log("Load from www : " + this.url.Split('?')[0]);
                if (taskType == HttpType.GET)
                {
                    www = UnityWebRequest.Get(this.url);

                }
                else if (taskType == HttpType.POST)
                {
                    Debug.Log("params : " + this.content);

                    //request params
                    byte[] msg = System.Text.Encoding.UTF8.GetBytes(this.content);
                    www = new UnityWebRequest(this.url, "POST");
                    // The body is the UTF-8 bytes of content, sent as JSON. The buffer download
                    // handler keeps the reply text readable once the request finishes.
                    www.chunkedTransfer = true;
                    www.uploadHandler = new UploadHandlerRaw(msg);
                    www.downloadHandler = new DownloadHandlerBuffer();
                    www.SetRequestHeader("Content-Type", "application/json");
                }
                www.timeout = timeout;
                www.SendWebRequest();
                // Sending and completion happen on separate calls, so a task needs at least two
                // Update calls to reach DONE.
                state = TaskState.DOING;
            }
            else if (state == TaskState.DOING)
            {
                // A non-empty error string ends the wait even before isDone is set.
                if (www.isDone || !string.IsNullOrEmpty(www.error))
                {
                    state = TaskState.DONE;
                    // Success needs no HTTP error, no network error and an empty error string;
                    // anything else takes the failure branch.
                    if (!www.isHttpError && !www.isNetworkError && string.IsNullOrEmpty(www.error))
                    {
                        Debug.Log(this.protocolName + " response : \n" + www.downloadHandler.text);
                        // The reply is parsed only when onFinished is set; without it the response
                        // is only logged.
                        if (onFinished != null)
                        {
                            S2CBaseProtocol _protocol = S2CBaseProtocol.Parse(protocolName, www.downloadHandler.text);
                            onFinished(_protocol, www.downloadHandler.text);
                            if (!this.customTask)
                            {
                                // The callback has already run by now; an errno other than SUCCESS
                                // is only recorded here.
                                if(_protocol.errno != Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                                {
                                    Singleton<LogMan>.Instance.ErrorRecord(this.protocol, _protocol.ToString(), _protocol.errno, _protocol.errmsg);
                                }
                                //重新联网成功
                                if (_protocol.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS
                                    && Singleton<LoginManager>.Instance.m_IsOffLine
                                    && !string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
                                {
                                    // Reached only for a SUCCESS reply while LoginManager is
                                    // marked offline and a token exists. It clears the flag and
                                    // fires OfflineStateChangeEvent.
                                    Singleton<LoginManager>.Instance.m_IsOffLine = false;
                                    EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
                                }
                                //check login status
                                Singleton<HttpManager>.Instance.CheckSessionError(_protocol);
                            }
                        }
                    }
                    else
                    {
                        // For SendExtral tasks, a failed request leads to nothing beyond disposal.
                        if (!this.customTask)
                        {
                            if (onError != null)
                            {
                                onError(www.responseCode, www.error);
                            }
                            int _err = Singleton<HttpErrorCode>.Instance.V.NET_ERR;
                            // The timeout code is chosen by an exact match on the error text
                            // "Request timeout"; any other error text maps to NET_ERR.
                            if(www.error == "Request timeout")
                            {
                                _err = Singleton<HttpErrorCode>.Instance.V.NET_TIMEOUT;
                            }
                            Debug.LogWarning("www download error : " + www.error);
                            Singleton<LogMan>.Instance.ErrorRecord(this.protocol, "Net error", _err, www.error);
                        }
                    }
                    // Disposed once per task, after the callbacks have read the response text.
                    www.Dispose();
                }
            }
            return this.state;
        }
    }

    /// <summary>
    /// The host.
    /// </summary>
    public string host = Config.GetServerURL(ServerURLType.LOGIN_SERVER_URL);

    /// <summary>
    /// The server path.
    /// </summary>
    public string serverPath = "";
    /// <summary>
    /// The token.
    /// </summary>
    public string token = "";

    /// <summary>
    /// Appended to the body before hashing to make the checksum field; it stays empty until it is
    /// assigned.
    /// </summary>
    public string secret = "";

    /// <summary>
    /// The m_player identifier.
    /// </summary>
    public int playerId;

    public long serverTime = 0;

    public long serverTimBias = 0;

    /// <summary>
    /// Sets the player identifier.
    /// </summary>
    /// <param name="serVerPlayerId">Ser ver player identifier.</param>
    public void SetPlayerId(int serVerPlayerId)
    {
        playerId = serVerPlayerId;

        // The stored playerId is written only while it is still 0. Storage keeps the first id it
        // received, while the playerId field tracks the latest one.
        StorageBasic _basicData = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        if (_basicData.playerId == 0) { 
            _basicData.playerId = serVerPlayerId;
        }
    }

    /// <summary>
    /// Pending tasks. Only the front task is advanced; later ones wait until it is removed.
    /// </summary>
    List<Task> taskList = new List<Task>();

    /// <summary>
    /// Send the specified message.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="onFinished">On finished.</param>
    /// <param name="onError">On error.</param>
    public void Send(C2SBaseProtocol msg, Action<S2CBaseProtocol, string> onFinished, Action<long, string> onError, string para = null, WWWForm urlPara = null, bool addChecksum = true, int timeout = 10)
    {

        // Every protocol except login needs a token. Without a token, or with an empty host,
        // onError receives (0, "offline") and nothing is queued.
        if (msg.Protocol != "/session/login"
            && string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
        {
            if (onError != null)
            {
                onError(0, "offline");
            }
            return;
        }

        if (string.IsNullOrEmpty(this.host))
        {
            if (onError != null)
            {
                onError(0, "offline");
            }
            return;
        }
        var _task = new Task(msg.Protocol, msg.ProtocolName);
        _task.timeout = timeout;
        _task.taskType = msg.GetHttpType();
        _task.onFinished = onFinished;
        _task.onError = onError;
        _task.addChecksum = addChecksum;
        _task.urlPara = urlPara;
        // A non-empty para replaces the body. Otherwise JsonUtility serializes the message's
        // public fields, so a field count = 3 gives {"count":3}.
        if (!string.IsNullOrEmpty(para))
        {
            _task.content = para;
        }
        else
        {
            _task.content = UnityEngine.JsonUtility.ToJson(msg);
        }

        // Init must see the final content, because the checksum is computed from it.
        _task.Init();
        taskList.Add(_task);
    }

    public void SendExtral(C2SBaseProtocol msg, string url, Action<S2CBaseProtocol,string> onFinished, Action<long, string> onError,string para = null, WWWForm urlPara = null, int timeout = 10)
    {
        // Unlike Send, there is no token or host check, and customTask keeps the token and
        // checksum out of the URL.
        var _task = new Task(msg.Protocol, msg.ProtocolName, url, onFinished, onError);
        _task.urlPara = urlPara;
        _task.taskType = msg.GetHttpType();
        _task.customTask = true;
        _task.timeout = timeout;
        if (!string.IsNullOrEmpty(para))
        {
            _task.content = para;
        }
        else
        {
            _task.content = UnityEngine.JsonUtility.ToJson(msg);
        }

        _task.Init();
        taskList.Add(_task);
    }


    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        if (taskList.Count > 0)
        {
            // Only the front task advances on each call. A task that reports DONE is removed, so
            // the next task starts on a later call.
            if (taskList.QueuePeek().Update() == TaskState.DONE)
            {
                taskList.Dequeue();
            }
        }
    }
}
