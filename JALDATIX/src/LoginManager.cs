/*
 * Singleton holding login results and a small connection state machine. Start shows the wait
 * indicator, records a connect step and enters LoginState. States finish by calling LoginEnd,
 * which makes sure an A/B test group exists and applies success or failure side effects. It then
 * reinitializes activity, festival, piggy bank and store data, hides the indicator, raises
 * GameLoginEndEvent and clears the current state. ChangeToOffLine and CheckNetAndNotifyOffline set
 * and query the offline flag, which starts true.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using DG.Tweening;
using Social;

/// <summary>
/// 登录信息
/// </summary>
public class LoginManager : Singleton<LoginManager>
{
    /// <summary>
    /// 是否为新玩家
    /// </summary>
    public bool m_IsNewPlayer;

    public string countryCodeFromServer = "";

	/// <summary>
	/// 服务器IP被ban
	/// </summary>
	public bool IsIPFilter;

    /// <summary>
    /// 登录协议
    /// </summary>
    public S2CLogin LoginProtocol;

    /// <summary>
    /// Holds "NotLogin" until LoginEnd sets "success" or "false"; GetLoginStatus returns it.
    /// </summary>
    public string m_loginsState = "NotLogin";

    public ConnectState m_CurrentState;

    /// <summary>
    /// Exits the old state before entering the new one; passing null only exits, which is how
    /// LoginEnd leaves the machine idle.
    /// </summary>
    public void ChangeState(ConnectState state)
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.OnExit();
        }

        m_CurrentState = state;

        if (m_CurrentState != null)
        {
            m_CurrentState.OnEnter();
        }
    }

    public void LoginEnd(bool isLoginSuccess, long errorCode = 0)
    {
        StorageABTestData abTestData = SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo;

        // A default group is created when none is stored. It is group "a" with gv 1 if
        // GameUtils.IsPassLevel(1, 1011, true) holds, otherwise with the global gvMax, and it is
        // flagged dirty for upload.
        if (abTestData == null || abTestData.testGroup.Count == 0)
        {
            int MF = GameUtils.IsPassLevel(1, 1011, true) ? 1 : Singleton<Globals>.Instance.V.gvMax;

            SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo = new StorageABTestData();
            // Re-read from storage so the following writes go to the instance just stored.
            abTestData = SingletonPersistent<StorageManager>.Instance.GetStorage().global.abtestsInfo;
            abTestData.g = "a";
            abTestData.gv = MF;
            abTestData.testGroup.Add(MF, "a");

            //需要把当前数据进行上传
            abTestData.IsDirty = true;
        }

        // The success path reads LoginProtocol.data, so LoginProtocol must be assigned before
        // LoginEnd(true) is called.
        if (isLoginSuccess)
        {
            m_loginsState = "success";
            Singleton<HttpManager>.Instance.StartHeartBeat();

            NewTimeUtils.CheckLocalStableTimeByStorage(SingletonPersistent<StorageManager>.Instance.GetStorage().upload.localTime);
            if (SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sCode
                != LoginProtocol.data.referralCode)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sCode
                    = LoginProtocol.data.referralCode;
            }

            if (SingletonPersistent<SocialManager>.Instance.IsBinding)
            {
                SingletonPersistent<SocialManager>.Instance.SaveSocialData(SingletonPersistent<SocialManager>.Instance.bindingPlatformType);
            }
        }
        else
        {
            m_loginsState = "false";

            Singleton<NetworkManager>.Instance.token = "";
            // The numeric code becomes a string for the offline notice; for example, the default 0
            // gives "0".
            ChangeToOffLine(errorCode+ "", true);

            if (SingletonPersistent<SocialManager>.Instance.IsBinding)
            {
                SingletonPersistent<SocialManager>.Instance.LoginOut(SingletonPersistent<SocialManager>.Instance.bindingPlatformType);
            }
        }

        EventManager.Instance.Trigger<DebuggerEvents.DebugSetValue>()
                  .Data("login", isLoginSuccess + "  " + errorCode)
                  .Trigger();

        //abtest reload
		Singleton<ABTestManager>.Instance.ReloadCommonTable();
		Singleton<ActivityManager>.Instance.Init();
        Singleton<FestivalManager>.Instance.Init();
        Singleton<PiggyBankMan>.Instance.init();
        Singleton<StoreManager>.Instance.DeletaStoraDaily();

        Singleton<UIManager>.Instance.HideIndicator();

        EventManager.Instance.Trigger<GameLoginEndEvent>().Data(isLoginSuccess).Trigger();

        // Cleared after every other step, so the finishing state receives its OnExit last.
        ChangeState(null);

        //恢复默认值
        SingletonPersistent<SocialManager>.Instance.bindingPlatformType = SocialPlatformType.None;
    }

    //获取当前连接的状态回调
    public ConnectState GetConnectState()
    {
        return m_CurrentState;
    }

    /// <summary>
    /// Starts true; ChangeToOffLine sets it to true and raises OfflineStateChangeEvent.
    /// </summary>
    public bool m_IsOffLine = true;

    public void ChangeToOffLine(string errorCode, bool isNotify = true)
    {
        //定义离线状态
        m_IsOffLine = true;

        EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
      
        //全局提示信息(连接不上服务器时)
        if(isNotify)
            Singleton<HttpManager>.Instance.NotifyAndRefresh(errorCode);
    }

    public void Start()
    {
        Debug.Log("LoginManager start");

        Singleton<UIManager>.Instance.ShowIndicator();

		Singleton<LogMan>.Instance.UserStepRecord(UserStepType.TryConnect);

        ChangeState(new LoginState());
    }

    public string GetLoginStatus()
    {
        return m_loginsState;
    }

    /// <summary>
    /// 检查网络状态
    /// </summary>
    /// <param name="targetStatus">需要检查的状态</param>
    /// <param name="isNotifyOffline">不满足和需要弹出提示</param>
    /// <param name="callback">离线提示之后需要执行的</param>
    /// <returns></returns>
    public bool CheckNetAndNotifyOffline(LoginStatus targetStatus = LoginStatus.Online, bool isNotifyOffline = false, Action callback = null)
    {
        // When online, the result is simply whether targetStatus is Online. When offline, the
        // device network status picks OfflineNoNet or OfflineHasNet, and that is compared with
        // targetStatus. For example, offline with a reachable network and target Online returns
        // false and, if isNotifyOffline is set, shows the server message box.
        LoginStatus currentStatus = LoginStatus.Online;
        //只判断离线,在线时票据Token过期,Storage不重载
        if (m_IsOffLine)
        {
            DeviceHelper.NetworkStatus networkStatus = DeviceHelper.GetNetworkStatus();
            if (networkStatus == DeviceHelper.NetworkStatus.NoNetwork || networkStatus == DeviceHelper.NetworkStatus.NotReachable)
            {
                currentStatus = LoginStatus.OfflineNoNet;
                if (isNotifyOffline)
                {
                    Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.UI_connection_commontips, EnumTextKey.common_ok, EnumTextKey.UI_connection_title1, callback);
                }
            }
            else
            {
                currentStatus = LoginStatus.OfflineHasNet;
                // The server-unreachable box appears only when the caller wanted Online; the
                // no-network box appears for any target.
                if (isNotifyOffline && targetStatus == LoginStatus.Online)
                {
                    Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.UI_connection_servertips, EnumTextKey.common_ok, EnumTextKey.UI_connection_title2, callback);
                }
            }
        }

        return currentStatus == targetStatus;
    }

    public bool HasLogin()
    {
        // True once LoginProtocol has been assigned, whether or not LoginEnd reported success.
        return LoginProtocol != null;
    }
}
