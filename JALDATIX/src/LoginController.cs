using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using JALDATIX.Framework;
using JALDATIX.VersionUpdate;
using Social;
using Loading = Singleton<JALDATIX.Framework.LoadingManager>;
#if UNITY_IOS
using UnityEngine.Purchasing;
#endif

public class LoginController : UITopWindow, IEventHandler<GameLoginEndEvent>, IEventHandler<SocialLoginEndEvent>
{
    public RectTransform root;
    public GameObject m_AppleButton;
    public Button m_PlayButton;
    public RectTransform loginNode;

    public GridLayoutGroup grid;
    bool GDPR_pop = false;

    private void Start()
    {
        AdaptUI();

        Debug.Log("debug version : " + Config.GetBuildStatus());

        FBUserStep.FBSetp("Loading_End");

        EventManager.Instance.Subscribe<GameLoginEndEvent>(this);
        EventManager.Instance.Subscribe<SocialLoginEndEvent>(this);

        loginNode.gameObject.SetActive(true);
        Singleton<StoreManager>.Instance.initPurchaseData();
        GDPR_pop = GameUtils.CheckAndPopGDPR(null);
        ISocialPlatform appleSocial = null;
        m_AppleButton.SetActive(appleSocial != null);
        if (appleSocial == null)
        {
            grid.spacing = new Vector2(0, 20);
            loginNode.anchoredPosition = new Vector2(0, -200);
        }
    }

    private void AdaptUI()
    {
        var designSize = 768;//logo image height
        var dif = root.rect.height - designSize;
        if (dif > 0)
        {
            root.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, dif / 2, designSize);
        }
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GameLoginEndEvent>(this);
        EventManager.Instance.Unsubscribe<SocialLoginEndEvent>(this);
    }

    public void OnPlay()
    {
        if (!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, false) && Singleton<HttpManager>.Instance.NotifyAndRefresh(Singleton<HttpErrorCode>.Instance.V.NET_ERR.ToString()))
            return;

        if (Singleton<LoginManager>.Instance.IsIPFilter)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_database_unknown, EnumTextKey.common_ok);
            return;
        }

		EnterGame();

        if (m_PlayButton != null)
        {
            m_PlayButton.interactable = false;
        }
    }

    public void OnGuest()
    {
        if(!Singleton<LoginManager>.Instance.HasLogin())
        {
            FBUserStep.FBSetp("Start_Game");
            Singleton<LoginManager>.Instance.Start();
            loginNode.gameObject.SetActive(false);
        }
        else
        {
            OnPlay();
        }
    }

    public void AppleLogin()
    {
        var netStatus = DeviceHelper.GetNetworkStatus();
        if (netStatus == DeviceHelper.NetworkStatus.NoNetwork || netStatus == DeviceHelper.NetworkStatus.Unknown)
        {
            Singleton<UIManager>.Instance.ShowNetworkMsgBox(
                 EnumTextKey.UI_connection_commontips,
                 EnumTextKey.common_ok,
                 EnumTextKey.UI_connection_title1
             );
        }

        if (Singleton<LoginManager>.Instance.IsIPFilter)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_database_unknown, EnumTextKey.common_ok);
            return;
        }

        FBUserStep.FBSetp("Start_Game");
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState(SocialPlatformType.Apple));
        loginNode.gameObject.SetActive(false);
    }

    public void OnFBLogin()
    {
        var netStatus = DeviceHelper.GetNetworkStatus();
        if (netStatus == DeviceHelper.NetworkStatus.NoNetwork || netStatus == DeviceHelper.NetworkStatus.Unknown)
        {
            Singleton<UIManager>.Instance.ShowNetworkMsgBox(
                EnumTextKey.UI_connection_commontips,
                EnumTextKey.common_ok,
                EnumTextKey.UI_connection_title1
            );
        }
        
        if (Singleton<LoginManager>.Instance.IsIPFilter)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_database_unknown, EnumTextKey.common_ok);
            return;
        }

        FBUserStep.FBSetp("Start_Game");
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<LoginManager>.Instance.ChangeState(new SocialBindLoginState(SocialPlatformType.Facebook));
        loginNode.gameObject.SetActive(false);
    }

    public void OnNotify(GameLoginEndEvent message)
    {
        UnityEngine.Debug.Log("LoginScene: OnLoginEnded...");

        SingletonPersistent<GameManager>.Instance.OnLoginEnd();

        VersionUpdateManager.Instance.CheckUpdate(() =>
        {
         
        });
        Singleton<UIManager>.Instance.HideIndicator();

        if (message.m_LoginSuccess)
        {
            Debug.Log("Login end online");

            //request rewards silently
            Singleton<HttpManager>.Instance.GetRewards();
        }
        else
        {
            Debug.Log("Login end offline");
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.Offline, false);
            if (SingletonPersistent<StorageManager>.Instance.m_HaveLocalData)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineHaveStorage, false);
            }
            else
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineNoStorage, false);
            }
        }

        if (SingletonPersistent<SocialManager>.Instance.IsBinding)
        {
            if (message.m_LoginSuccess)
            {
                SingletonPersistent<GameBundleUtils>.Instance.CheckGameResource();
                OnPlay();
            }
            else
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_failnotice, EnumTextKey.common_ok, null);
                loginNode.gameObject.SetActive(true);
            }    
        }
        else
        {
            SingletonPersistent<GameBundleUtils>.Instance.CheckGameResource();
            OnPlay();
        }
    }

    public void OnNotify(SocialLoginEndEvent message)
    {
        if (!message.m_LoginSuccess)
        {
            loginNode.gameObject.SetActive(true);
        }
    }


    private void EnterGame()
    {
        if (GameUtils.IsPassLevel(Singleton<Globals>.Instance.V.firstLevelId, true))
        {
            var worldData = Singleton<MainDataManager>.Instance.GetUnlockedNewestWorld();
            if (worldData == null)
            {
                WorldLoader.ChangeToWorld(1);
                return;
            }
            //首次时需要检测资源完整性
            List<string> downLoadList;
            var bundleState = SingletonPersistent<GameBundleUtils>.Instance.GetWorldBundleState(worldData.WorldId, out downLoadList);
            if(
                bundleState != BundleChecker.BundleState.InLocal &&
                bundleState != BundleChecker.BundleState.InCache)
            {
                WorldLoader.ChangeToWorld(1);
                return;
            }
            WorldLoader.ChangeToWorld(worldData.WorldId);
        }
        else
        {
            FBUserStep.FBSetp("Direct_Enter_Lv1");

            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.StartGame, true);

            int mapId = GameUtils.GetMapIdByLevelId(Singleton<Globals>.Instance.V.firstLevelId);
            var table = Singleton<MainDataManager>.Instance.GetMapDataById(mapId).tableManager.GetTimelineByID(Singleton<Globals>.Instance.V.firstLevelId);
            LevelBeginParam levelBeginParam = new LevelBeginParam();
            levelBeginParam.mapId = mapId;
            levelBeginParam.levelId = table.id;
            levelBeginParam.costPropList = new List<int>();
            SingletonPersistent<SceneMan>.Instance.ChangeToLevelScene(levelBeginParam);
        }
    }
}
