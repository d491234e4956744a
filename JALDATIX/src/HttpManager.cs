/*
 * Runs the game's HTTP session work on top of the NetworkManager singleton: uploading saved
 * storage, a periodic heartbeat, fetching rewards, and reacting to session and token errors. Once
 * StartHeartBeat enables it, Update counts a timer down, and each HeartBeat resets the timer and
 * syncs server time. UploadStorage sends either the whole serialized storage or a lite delta. It
 * runs one-shot pre-listeners before sending and one-shot post-listeners after a successful reply,
 * and m_IsUploadStorage keeps a single upload in flight. Failures become prefixed codes via
 * GetErrorCode and lead to LoginManager offline handling, a relogin state, or a dialog that
 * returns the player to the Login scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HttpManager : Singleton<HttpManager>
{
    /// <summary>
    /// Set true when an upload is sent and false at the start of every reply or error callback;
    /// while true, UploadStorage returns at once.
    /// </summary>
    public bool m_IsUploadStorage;

    /// <summary>
    /// Lets DEBUG builds do the periodic whole-storage upload, which ONLINE builds do without this
    /// flag.
    /// </summary>
    public bool m_SetUploadWholeStorage;

    /// <summary>
    /// Gates Update; set only by StartHeartBeat and never cleared in this class.
    /// </summary>
    private bool m_StartHeartBeat;

    private const int m_HeartBeatInterval = 300;

    /// <summary>
    /// Seconds left until the next heartbeat; Update lowers it each frame and HeartBeat sets it
    /// back to 300.
    /// </summary>
    private float m_HeartBeatTime;

    /// <summary>
    /// Seconds timestamp of the first delta-upload error in the current error window; 0 means no
    /// open window.
    /// </summary>
    private long m_LastUploadErrorTime;

    /// <summary>
    /// One-shot callbacks: UploadStorage runs them, then sets the list to null, so a later
    /// registration starts a fresh list for the next upload.
    /// </summary>
    private List<Action> m_PreProfileListener;

    private List<Action> m_PostProfileListener;

    /// <summary>
    /// In seconds; starts at 0, so the first upload compares the interval against the whole
    /// TotalSeconds value.
    /// </summary>
    private long m_LastUpdateWholeStorageTime;

    /// <summary>
    /// True while the offline dialog from NotifyAndRefresh is open, so repeated failures do not
    /// stack more dialogs.
    /// </summary>
    protected bool m_AskLoggingIn;

    /// <summary>
    /// Returns the same 300 seconds as the private constant.
    /// </summary>
    public int HeartBeatInterval
    {
        get
        {
            return 300;
        }
    }

    public void Update()
    {
        if (!this.m_StartHeartBeat)
        {
            return;
        }
        this.m_HeartBeatTime -= Time.deltaTime;
        // HeartBeat resets the timer to 300 before sending, so each expiry sends one heartbeat
        // rather than one per frame.
        if (this.m_HeartBeatTime <= 0f)
        {
            this.HeartBeat();
        }
    }

    /// <summary>
    /// A null cb is accepted here and skipped when the list is run.
    /// </summary>
    public void ListenToPreProfileUpdate(Action cb)
    {
        if (this.m_PreProfileListener == null)
        {
            this.m_PreProfileListener = new List<Action>();
        }
        this.m_PreProfileListener.Add(cb);
    }

    public void ListenToPostProfileUpdate(Action cb)
    {
        if (this.m_PostProfileListener == null)
        {
            this.m_PostProfileListener = new List<Action>();
        }
        this.m_PostProfileListener.Add(cb);
    }

    /// <summary>
    /// Called only from the success branch of an upload reply; callbacks run in registration order,
    /// then the list is discarded.
    /// </summary>
    private void PostProfileUpdateEnd()
    {
        if (this.m_PostProfileListener != null && this.m_PostProfileListener.Count > 0)
        {
            for (int i = 0; i < this.m_PostProfileListener.Count; i++)
            {
                if (this.m_PostProfileListener[i] != null)
                {
                    this.m_PostProfileListener[i]();
                }
            }
            this.m_PostProfileListener.Clear();
            this.m_PostProfileListener = null;
        }
    }

    public void UploadStorage(Action<bool, long, string> uploadFinishCallback = null, bool uploadWholeStorage = false)
    {
        if (this.m_IsUploadStorage)
        {
            return;
        }
        // While LoginManager reports any connect state, no upload is attempted and nothing is
        // stamped.
        if (Singleton<LoginManager>.Instance.GetConnectState() != null)
        {
            return;
        }
        // The last update time (milliseconds) is stamped before the token check, so it is recorded
        // even when the missing token stops the request.
        SingletonPersistent<StorageManager>.Instance.SetLastUpdateTime(Utils.TotalMilliseconds());
        if (string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
        {
            return;
        }
        // Set only after the early returns, so a skipped call leaves the flag false.
        this.m_IsUploadStorage = true;
        if (this.m_PreProfileListener != null && this.m_PreProfileListener.Count > 0)
        {
            for (int i = 0; i < this.m_PreProfileListener.Count; i++)
            {
                if (this.m_PreProfileListener[i] != null)
                {
                    this.m_PreProfileListener[i]();
                }
            }
            this.m_PreProfileListener.Clear();
            this.m_PreProfileListener = null;
        }
        // Example: interval 600, last whole upload at 10,000 s, now 10,700 s; 700 > 600, so an
        // ONLINE build switches to a whole upload. A caller passing true always gets one.
        if (Utils.TotalSeconds() - this.m_LastUpdateWholeStorageTime > Singleton<Globals>.Instance.V.uploadWholeStorageInterval)
        {
            if (Config.GetBuildStatus() == BuildStatus.ONLINE || (Config.GetBuildStatus() == BuildStatus.DEBUG && this.m_SetUploadWholeStorage))
            {
                uploadWholeStorage = true;
            }
        }
        if (uploadWholeStorage)
        {
            // Stamped when sending, not on success, so the next automatic whole upload waits a
            // full interval even if this one fails.
            this.m_LastUpdateWholeStorageTime = Utils.TotalSeconds();
            C2SUploadProfile c2SUploadProfile = new C2SUploadProfile();
            // Captured by the callback so the reply writes the upload time into the same storage
            // object that was serialized.
            Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            Singleton<NetworkManager>.Instance.Send(c2SUploadProfile, delegate (S2CBaseProtocol obj, string response)
                {
                    // Cleared before anything else in the callback, so a new upload can start even
                    // while offline handling runs.
                    this.m_IsUploadStorage = false;
                    DebugUtil.Log("UploadProfile OnFinished.");
                    bool obj2 = false;
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        obj2 = true;
                        // A successful reply closes the 60-second error window used by
                        // UpgradeStateError.
                        this.m_LastUploadErrorTime = 0L;
                        // uploadTime is written with IsAutoDirty switched off, then SetLocalDirty
                        // marks the storage explicitly.
                        storage.upload.IsAutoDirty = false;
                        storage.upload.uploadTime = ((S2CUploadProfile)obj).data.updatedAt;
                        storage.upload.IsAutoDirty = true;
                        SingletonPersistent<StorageManager>.Instance.SetLocalDirty();
                        DebugUtil.Log("UploadProfile update time : {0} ", new object[]
                            {
                                storage.upload.uploadTime
                            });
                        this.PostProfileUpdateEnd();
                    }
                    else
                    {
                        obj2 = false;
                        // On the whole-storage path, any non-success errno clears the token and
                        // goes offline at once, unlike the delta path.
                        Singleton<NetworkManager>.Instance.token = "";
                        Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(c2SUploadProfile.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR), true);
                    }
                    if (uploadFinishCallback != null)
                    {
                        // A server reply always reports code 0 and a null message; only the
                        // network-error callback passes a real code and text.
                        uploadFinishCallback(obj2, 0L, null);
                    }
                }, delegate (long arg1, string arg2)
                {
                    this.m_IsUploadStorage = false;
                    DebugUtil.Log("C2SUploadProfile Net OnError.responseCode:{0},error:{1}", new object[]
                        {
                            arg1,
                            arg2
                        });
                    Singleton<NetworkManager>.Instance.token = "";
                    Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(c2SUploadProfile.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR), true);
                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(false, arg1, arg2);
                    }
                }, SingletonPersistent<StorageManager>.Instance.GetStorageString(storage.ToJson()), null, true, 10);
        }
        else
        {
            // Delta path: sends the lite JSON of the storage instead of the full storage string.
            C2SUploadProfileDelta c2SUploadProfileDelta = new C2SUploadProfileDelta();
            Storage storage2 = SingletonPersistent<StorageManager>.Instance.GetStorage();
            Singleton<NetworkManager>.Instance.Send(c2SUploadProfileDelta, delegate (S2CBaseProtocol obj, string response)
                {
                    this.m_IsUploadStorage = false;
                    DebugUtil.Log("UploadProfileDelta OnFinished.");
                    bool obj2 = false;
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        obj2 = true;
                        this.m_LastUploadErrorTime = 0L;
                        storage2.upload.IsAutoDirty = false;
                        storage2.upload.uploadTime = ((S2CUploadProfileDelta)obj).data.updatedAt;
                        storage2.upload.IsAutoDirty = true;
                        SingletonPersistent<StorageManager>.Instance.SetLocalDirty();
                        DebugUtil.Log("UploadProfileDelta update time : {0} ", new object[]
                            {
                                storage2.upload.uploadTime
                            });
                        this.PostProfileUpdateEnd();
                    }
                    else
                    {
                        obj2 = false;
                        // An expired token starts a relogin. Other errnos go through
                        // UpgradeStateError, which goes offline only if errors last beyond 60
                        // seconds.
                        if (obj.errno == Singleton<HttpErrorCode>.Instance.V.TOKEN_EXPIRE)
                        {
                            this.TryToReConnect();
                            DebugUtil.Log("UploadProfile error:TOKEN_EXPIRE");
                        }
                        else
                        {
                            this.UpgradeStateError(this.GetErrorCode(c2SUploadProfileDelta.Protocol, obj.errno));
                        }
                    }
                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(obj2, 0L, null);
                    }
                }, delegate (long arg1, string arg2)
                    {
                        this.m_IsUploadStorage = false;
                        DebugUtil.Log("C2SUploadProfileDelta Net OnError.responseCode:{0},error:{1}", new object[]
                            {
                                arg1,
                                arg2
                            });
                        // On a delta network error, the caller is told before going offline, and
                        // the token is kept.
                        if (uploadFinishCallback != null)
                        {
                            uploadFinishCallback(false, arg1, arg2);
                        }
                        Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(c2SUploadProfileDelta.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR), true);
                    }, storage2.ToJsonLite(), null, true, 10);
        }
        // Runs right after the request is handed to Send, on both paths.
        SingletonPersistent<StorageManager>.Instance.GetStorage().CacheAndResetDirty();
    }

    /// <summary>
    /// The first error opens a window and returns. A later error more than 60 s after the first
    /// goes offline and closes the window. Example: first error at 1,000 s; an error at 1,030 s
    /// does nothing; one at 1,061 s goes offline and resets to 0.
    /// </summary>
    private void UpgradeStateError(string errorCode)
    {
        if (this.m_LastUploadErrorTime == 0L)
        {
            this.m_LastUploadErrorTime = Utils.TotalSeconds();
            return;
        }
        if (Utils.TotalSeconds() - this.m_LastUploadErrorTime > 60L)
        {
            this.m_LastUploadErrorTime = 0L;
            Singleton<LoginManager>.Instance.ChangeToOffLine(errorCode, true);
        }
    }

    /// <summary>
    /// Fetches pending rewards. Only a non-empty list replaces RewardsList and raises
    /// CheckRewardEvent. A non-success errno is ignored, and network errors are only logged.
    /// </summary>
    public void GetRewards()
    {
        C2SGetRewards c2SGetRewards = new C2SGetRewards();
        DebugUtil.Log("C2SGetRewards send.");
        Singleton<NetworkManager>.Instance.Send(c2SGetRewards, delegate (S2CBaseProtocol obj, string response)
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    S2CGetRewards s2CGetRewards = obj as S2CGetRewards;
                    if (s2CGetRewards != null && s2CGetRewards.data != null && s2CGetRewards.data.Count > 0)
                    {
                        Singleton<BackgroundDataManager>.Instance.RewardsList = s2CGetRewards.data;
                        EventManager.Instance.Trigger<CheckRewardEvent>().Data().Trigger();
                    }
                }
            }, delegate (long arg1, string arg2)
            {
                DebugUtil.Log("C2SGetRewards Net OnError.responseCode:{0},error:{1}", new object[]
                    {
                        arg1,
                        arg2
                    });
            }, null, null, true, 10);
    }

    public void HeartBeat()
    {
        // Reset before sending, so Update does not fire again while this request is pending.
        this.m_HeartBeatTime = 300f;
        C2SHeatbeat c2SHeatbeat = new C2SHeatbeat();
        DebugUtil.Log("C2SHeatbeat send.");
        Singleton<NetworkManager>.Instance.Send(c2SHeatbeat, delegate (S2CBaseProtocol obj, string response)
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    S2CHeatbeat s2CHeatbeat = obj as S2CHeatbeat;
                    // The offline flag is cleared only if a token is still held; a heartbeat alone
                    // does not count as being logged in.
                    if (!string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
                    {
                        Singleton<LoginManager>.Instance.m_IsOffLine = false;
                    }
                    Singleton<NetworkManager>.Instance.serverTime = s2CHeatbeat.data.timestamp;
                    // Bias = server milliseconds minus local milliseconds; e.g. server 1,000,500
                    // and local 1,000,000 give 500.
                    Singleton<NetworkManager>.Instance.serverTimBias = s2CHeatbeat.data.timestamp - Utils.TotalMilliseconds();
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.FAILURE)
                {
                    DebugUtil.Log("C2SHeatbeat fail,{0}", new object[]
                        {
                            obj.errmsg
                        });
                    this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, obj.errno));
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.FB_AUTH_EXPIRE)
                {
                    DebugUtil.Log("C2SHeatbeat fail, fb auth expire {0}", new object[]
                        {
                            obj.errmsg
                        });
                    this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, obj.errno));
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.TOKEN_EXPIRE)
                {
                    DebugUtil.Log("C2SHeatbeat fail, token auth expire {0}", new object[]
                        {
                            obj.errmsg
                        });
                    // An expired token marks the player offline and drops the token before any
                    // dialog is shown.
                    Singleton<LoginManager>.Instance.m_IsOffLine = true;
                    Singleton<NetworkManager>.Instance.token = "";
                    // NotifyAndRefresh returns false on native, editor and OSX without showing a
                    // dialog; only there is a relogin tried instead.
                    if (!this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, obj.errno)))
                    {
                        this.TryToReConnect();
                        DebugUtil.Log("HeartBeat error:TOKEN_EXPIRE");
                    }
                }
                else
                {
                    DebugUtil.Log("C2SHeatbeat fail,defalut {0}", new object[]
                        {
                            obj.errmsg
                        });
                    this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, obj.errno));
                }
            }, delegate (long arg1, string arg2)
                {
                    // The exact text "Request timeout" maps to NET_TIMEOUT; any other network
                    // error maps to NET_ERR.
                    if (arg2 == "Request timeout")
                    {
                        this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_TIMEOUT));
                    }
                    else
                    {
                        this.NotifyAndRefresh(this.GetErrorCode(c2SHeatbeat.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR));
                    }
                    DebugUtil.Log("C2SHeatbeat Net OnError.responseCode:{0},error:{1}", new object[]
                        {
                            arg1,
                            arg2
                        });
                }, null, null, true, 10);
    }

    /// <summary>
    /// Enables the Update countdown and sends one heartbeat immediately, without waiting for the
    /// first 300 seconds.
    /// </summary>
    public void StartHeartBeat()
    {
        this.m_StartHeartBeat = true;
        this.HeartBeat();
    }

    /// <summary>
    /// Does nothing off native platforms. Otherwise it drops the token and, unless a ReloginState
    /// is already active, switches LoginManager to a new one.
    /// </summary>
    private void TryToReConnect()
    {
        if (!DeviceHelper.IsNative())
        {
            return;
        }
        Singleton<NetworkManager>.Instance.token = "";
        // This check keeps repeated token errors from restarting a relogin that is already
        // running.
        if (Singleton<LoginManager>.Instance.GetConnectState() != null)
        {
            if (Singleton<LoginManager>.Instance.GetConnectState() is ReloginState)
            {
                return;
            }
        }
        DebugUtil.Log("HttpManager.TryToReconnect start");
        Singleton<LoginManager>.Instance.ChangeState(new ReloginState());
    }

    /// <summary>
    /// Loads the Login scene with LoginLoader.PreLoad; once loaded, it shows the indicator and puts
    /// LoginManager into LoginState.
    /// </summary>
    private void ForceReConnect()
    {
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, new Func<int, int>(LoginLoader.PreLoad), delegate
            {
                Singleton<UIManager>.Instance.ShowIndicator();
                Singleton<LoginManager>.Instance.ChangeState(new LoginState());
            }, true);
    }

    /// <summary>
    /// Acts only on SESSION_ERROR. It drops the token, records the error, goes offline, and shows a
    /// device-conflict box whose button leaves the level and returns to the Login scene.
    /// </summary>
    public void CheckSessionError(S2CBaseProtocol msg)
    {
        if (msg.errno == Singleton<HttpErrorCode>.Instance.V.SESSION_ERROR)
        {
            DebugUtil.Log("CheckSessionError : SESSION_ERROR");
            Singleton<NetworkManager>.Instance.token = "";
            Singleton<LogMan>.Instance.ErrorRecord(msg.Protocol, "HeartBeatRetError", msg.errno, msg.errmsg);
            // The second ChangeToOffLine argument is true only on iOS or Android.
            if (DeviceHelper.IsIOSOrAndroid())
            {
                Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(msg.Protocol, msg.errno), true);
            }
            else
            {
                Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(msg.Protocol, msg.errno), false);
            }
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_device_confilct, EnumTextKey.common_ok, delegate (object arg)
                {
                    if (LevelManager.Instance != null)
                    {
                        LevelManager.Instance.MarkExited();
                    }
                    SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, new Func<int, int>(LoginLoader.PreLoad), delegate
                        {
                            Singleton<UIManager>.Instance.ShowIndicator();
                            Singleton<LoginManager>.Instance.ChangeState(new LoginState());
                        }, true);
                }, true, true);
        }
    }

    /// <summary>
    /// Returns false without any UI on native, editor or OSX, leaving recovery to the caller.
    /// Everywhere else it returns true, whether or not a new dialog was opened.
    /// </summary>
    public bool NotifyAndRefresh(string errorCode)
    {
        if (DeviceHelper.IsNative() || DeviceHelper.IsEditor() || DeviceHelper.IsOSX())
        {
            return false;
        }
        // Only one offline dialog at a time; its button clears the flag and forces a return to the
        // Login scene.
        if (!this.m_AskLoggingIn)
        {
            this.m_AskLoggingIn = true;
            string @string = JALDATIX.Localization.L(EnumTextKey.key_error_tips_offline);
            Singleton<UIManager>.Instance.ShowMsgBox(string.Format(@string, errorCode), JALDATIX.Localization.L(EnumTextKey.ui_facebook_login), delegate (object arg)
                {
                    this.m_AskLoggingIn = false;
                    this.ForceReConnect();
                }, true, false, null);
            // The level is marked exited as soon as the dialog opens, not when it is dismissed.
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.MarkExited();
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a display code from a two-digit route prefix followed by the decimal errno. Example:
    /// "/profile/update" with errno 12 gives "0412". A null or unknown route gives the prefix "00",
    /// and a negative errno keeps its minus sign, e.g. "00-3".
    /// </summary>
    public string GetErrorCode(string urlConst, int errno)
    {
        string text = "00";
        if (urlConst != null)
        {
            if (!(urlConst == "/session/login"))
            {
                if (!(urlConst == "/profile/get"))
                {
                    if (!(urlConst == "/profile/create"))
                    {
                        if (!(urlConst == "/profile/update"))
                        {
                            if (!(urlConst == "/profile/bind"))
                            {
                                if (urlConst == "/session/heartBeat")
                                {
                                    text = "06";
                                }
                            }
                            else
                            {
                                text = "05";
                            }
                        }
                        else
                        {
                            text = "04";
                        }
                    }
                    else
                    {
                        text = "03";
                    }
                }
                else
                {
                    text = "02";
                }
            }
            else
            {
                text = "01";
            }
        }
        text += errno.ToString();
        return text;
    }
}
