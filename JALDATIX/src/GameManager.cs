using JALDATIX.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using JALDATIX.Framework.TimerUtil;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Social;
using Games.Scripts.MgSdk;

public class GameManager : SingletonPersistent<GameManager>, IEventHandler<NetworkTimeAvailable>
{
    public bool isShowFps = false;
    private Timer? _updateOnSecond;

    public enum Scene
    {
        AppLoader
    }

    private string sceneName = "";

    [NonSerialized, HideInInspector]
    public bool TryToQuit = false;
#region FPS
    private Rect fpsRect = new Rect(0, Screen.height - 20, 80, 20);
    private string fpsContent = "FPS: {0}";
    private string szFps = "FPS: 0";
    private float fpsPeriod = 0.5f;
    private float averageFpsPeroid = 5f;
    private int fpsCount = 0;
    private int fps = 0;
    private float fpsTime = 0;
    private int averageFps = 30;
    private float averageFpsTime = 0;
    private int averageFpsCount = 0;
#endregion

    public bool IsInited { get; set; }

    public SpriteAtlas CommonAtlas { get; set; }
    public SpriteAtlas ClothIconAtlas { get; set; }

    public bool IsAppLoader
    {
        get { return sceneName == Scene.AppLoader.ToString(); }
    }

    private readonly string ResetRateUsVersionKey = "__ResetRateUsVersion__";

    protected override void Awake()
    {
        base.Awake();
        Debug.LogFormat("Input.multiTouchEnabled = {0}", Input.multiTouchEnabled);
        Input.multiTouchEnabled = false;
        EventManager.Instance.Subscribe(this);
    }
    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<NetworkTimeAvailable>(this);
    }
    public void OnNotify(NetworkTimeAvailable evt)
    {
        RefreshDay();

        if (!_updateOnSecond.HasValue)
        {
            _updateOnSecond = Timer.Start(1f, RefreshDay, true);
        }
    }

    private void RefreshDay()
    {
        string LAST_REFRESH_TIME_KEY = "ck_last_refresh_time_int";
        int lastRefreshTimeInt = LocalStorage.GetGlobalInt(LAST_REFRESH_TIME_KEY, 0);
        int intTime = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
        if (lastRefreshTimeInt != intTime)
        {
            LocalStorage.SetInt(LAST_REFRESH_TIME_KEY, intTime);
            EventManager.Instance.Trigger<DayRefresh>().Data().Trigger();
        }
    }

    private void InitBase()
    {
        fpsTime = Time.realtimeSinceStartup;
        averageFpsTime = Time.realtimeSinceStartup;
        IsInited = false;
        gameObject.name = "GameManager";
        long totalMemory = DeviceHelper.GetTotalMemory();
        if ( totalMemory > 0 && totalMemory <= 1536) // 低于1.5G的内存的设备限制为30帧
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
        Singleton<SchemeParams>.Instance.Parse(DeviceHelper.GetSchemeParams());

        Singleton<CrashManager>.Instance.exceptionLogging = true;

        Singleton<CrashManager>.Instance.userId = DeviceHelper.GetOpenUDID();
        Singleton<MgManager>.Instance.Init();
        UnscheduleLocalNotification();
    }

    public void InitGame()
    {
        InitBase();
        ResourceManager.LoadCommonTableData(() =>
        {
            //Bundle check情报初期化
            BundleChecker.Instance.Init();
            Singleton<LanguageManager>.Instance.Init();
            Singleton<Globals>.Instance.Init();
            Singleton<HttpErrorCode>.Instance.Init();
            SingletonPersistent<SoundManager>.Instance.Init();
            //Resources load end 
            IsInited = true;
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LoadResource);

            //Local attribute init begin
            SingletonPersistent<StorageManager>.Instance.Init();
            SingletonPersistent<StorageManager>.Instance.LoadFromLocal();
            SingletonPersistent<StorageManager>.Instance.m_UseLocalData = true;
            //Local attribute init end

            NewTimeUtils.CheckLocalStableTimeByStorage(SingletonPersistent<StorageManager>.Instance.GetStorage().upload.localTime);
            ResourceManager.LoadCommonAtlas(atlas =>
            {
                this.CommonAtlas = atlas;
            });
            StorageDirtyFlag.isDirtyActive = false;
            SingletonPersistent<AdManager>.Instance.Init();
            StorageDirtyFlag.isDirtyActive = true;
            Singleton<LanguageManager>.Instance.Init();
            Singleton<Globals>.Instance.Init();
            Singleton<HttpErrorCode>.Instance.Init();
            var platforms = new List<SocialPlatformType>();

            platforms.Add(SocialPlatformType.Facebook);
            platforms.Add(SocialPlatformType.Apple);
            SingletonPersistent<SocialManager>.Instance.Init(platforms);
            Singleton<MainDataManager>.Instance.Init(() =>
            {
                OnGameStarted();
            });

            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.AppLaunch);

            NewTimeUtils.GetNtpTime();

            Singleton<LogMan>.Instance.LogAppStart();
        });
    }

    private void OnGameStarted()
    {
        var mainLand = Singleton<MainDataManager>.Instance.GetUnlockedNewestWorld();
        var bundleNames = new List<string>();
        var downLoad = SingletonPersistent<GameBundleUtils>.Instance.GetWorldBundleState((int)mainLand.WorldId, out bundleNames);
        if (downLoad == BundleChecker.BundleState.WaitDownLoad)
        {
            if (DeviceHelper.GetNetworkStatus() != DeviceHelper.NetworkStatus.NoNetwork)
            {
                Debug.Log("need download and online");
                SingletonOnce<UpdatingScene>.Instance.StartDownLoadTask(bundleNames, (success) =>
                {
                    Debug.LogError("StartLogin");
                    StartCoroutine(StartLogin());
                });
            }
            else
            {
                Debug.Log("need download but no network");
                StartCoroutine(StartLogin());
            }
        }
        else
        {
            StartCoroutine(StartLogin());
        }
    }

    private IEnumerator StartLogin()
    {
        while (!SingletonOnce<UpdatingScene>.Instance || 
              !SingletonOnce<UpdatingScene>.Instance.loadingFinished)
        {
            yield return 0;
        }


        if (Config.IsDebug)
        {
            NewDebuggerController.Load();
        }

        if (SingletonPersistent<SocialManager>.Instance.NeedShowLogin())
        {
            SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad, LoginLoader.OnPreLoadFinished);
        }
        else
        {
            Singleton<LoginManager>.Instance.Start();
        }
    }
    

    void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause: " + pause);
        EventManager.Instance.Trigger<GamePauseEvent>().Data(pause).Trigger();
        if (pause)
        {
            LocalStorage.Save();
            ScheduleLocalNotification();
        }
        else
        {
            Singleton<SchemeParams>.Instance.Append(DeviceHelper.GetSchemeParams());
            UnscheduleLocalNotification();
        }
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");
        ScheduleLocalNotification();
        Singleton<CrashManager>.Instance.Unsubscribe();
    }

    void Update()
    {
        if (isShowFps)
        {
            CountFps();
        }
        CountAverageFps();
        Singleton<WWWCache>.Instance.Update();
        Singleton<NetworkManager>.Instance.Update();
        Singleton<HttpManager>.Instance.Update();
        Singleton<EnergyManager>.Instance.Update();
        Singleton<LogMan>.Instance.Update();
        if (IsInited && Input.GetKeyDown(KeyCode.Escape))
        {
            if (CommonAtlas == null) return;
            if (TryToQuit)
            {
                return;
            }
            TryToQuit = true;
            if (Singleton<BackgroundDataManager>.Instance.IsInIsland)
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_quitApp, EnumTextKey.common_ok, (arg) =>
                    {
                        TryToQuit = false;
                        if ((UIMsgBox.ButtonType)arg == UIMsgBox.ButtonType.Cancel)
                        {
                            Application.Quit();
                        }
                    }, true, true);
                return;
            }
            EventManager.Instance.Trigger<AndroidEscapeEvent>().Trigger();
            TryToQuit = false;
        }
    }

    public void OnTrimMemory(string message)
    {
        int level = 0;
        int.TryParse(message, out level);
        if (level >= 40)
        {
            _GC();
        }
    }

    public void OnLowMemory()
    {
        _GC();
    }

    public void _GC()
    {
        Resources.UnloadUnusedAssets();
    }

    public void OnLoginEnd()
    {
        Singleton<CurrencyManager>.Instance.MergeCurrency();
        SingletonPersistent<StorageManager>.Instance.SetUploadPeriod(Singleton<Globals>.Instance.V.uploadPeriod);
        SingletonPersistent<StorageManager>.Instance.RefreshDeviceData();
        if (Singleton<LoginManager>.Instance.m_IsNewPlayer && !Singleton<LoginManager>.Instance.m_IsOffLine)
        {
            SingletonPersistent<StorageManager>.Instance.UploadProfileIfIdle(true);
        }
        Singleton<EnergyManager>.Instance.Init();
        Singleton<PlayerBuffManager>.Instance.Init();
        Singleton<ActivityManager>.Instance.OnLoginEnd();
        CheckNeedResetRateUs();
    }

    public void OpenStore()
    {
        Application.OpenURL(Singleton<Globals>.Instance.V.androidUrl);
    }

    public void OpenFanpage()
    {
        Application.OpenURL(Singleton<Globals>.Instance.V.fanPageUrl);
    }

    private void CountFps()
    {
        fpsCount++;
        if (Time.realtimeSinceStartup > fpsTime + fpsPeriod)
        {
            float time = Time.realtimeSinceStartup - fpsTime;
            fps = Mathf.RoundToInt((float)fpsCount / time);
            fpsCount = 0;
            fpsTime = Time.realtimeSinceStartup;
            szFps = string.Format(fpsContent, fps);
        }
    }

    private void CountAverageFps()
    {
        averageFpsCount++;
        if (Time.realtimeSinceStartup > averageFpsTime + averageFpsPeroid)
        {
            int fps = Mathf.RoundToInt((float)averageFpsCount / (Time.realtimeSinceStartup - averageFpsTime));
            averageFpsTime = Time.realtimeSinceStartup;
            if (averageFps < 18 && fps < 18)
            {
                EventManager.Instance.Trigger<LowFpsEvent>().Data(fps).TriggerInMainThread();
            }
            averageFps = fps;
            averageFpsCount = 0;
        }
    }

    public void GetScreenShot(Action<byte[]> callback)
    {
        StartCoroutine(_GetScreenShot(callback));
    }

    private IEnumerator _GetScreenShot(Action<byte[]> callback)
    {
        Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        yield return new WaitForEndOfFrame();
        snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        snap.Apply();
        byte[] bytes = snap.EncodeToPNG();
        if (callback != null)
        {
            callback(bytes);
        }
    }

    public void UnscheduleLocalNotification()
    {
        Debug.Log("Android--UnscheduleLocalNotification");
        Singleton<NotificationManager>.Instance.ClearNotifications();
    }

    public void ScheduleLocalNotification()
    {
        Singleton<NotificationManager>.Instance.SetNotifications();
    }

    private void CheckNeedResetRateUs()
    {
        StorageRateUs rateStore = SingletonPersistent<StorageManager>.Instance.GetStorage().rate;
        if (rateStore != null)
        {
            string version = LocalStorage.GetString(ResetRateUsVersionKey);
            string currentVersion = Config.GetAppVersion();
            if (string.IsNullOrEmpty(version) || rateStore.liked == 0)
            {
                rateStore.liked = 0;
                rateStore.ratedVersion = "";
                LocalStorage.SetString(ResetRateUsVersionKey, currentVersion);
                return;
            }
            if (version == currentVersion)
            {
                return;
            }
            string[] versions = Singleton<Globals>.Instance.V.resetRateVersions;
            string ratedVersion = SingletonPersistent<StorageManager>.Instance.GetStorage().rate.ratedVersion;
            for (int i = 0; i < versions.Length; i++)
            {
                string target = versions[i];
                if (string.Compare(currentVersion, target, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (Utils.compareVersion(ratedVersion, target) < 0)
                    {
                        Debug.Log("Need reset rate status");
                        rateStore.liked = 0;
                        rateStore.ratedVersion = "";
                        LocalStorage.SetString(ResetRateUsVersionKey, currentVersion);
                        break;
                    }
                }
            }
        }
    }
}
