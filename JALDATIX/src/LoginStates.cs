/*
 * These are the login states that LoginManager runs through ChangeState. LoginState gets a device
 * uid from MgManager and sends C2SLogin with the social tokens and a checksum. On success it
 * stores the session data, A/B test data and switches, then sets up the profile: it creates new
 * storage, keeps local or server data, or asks the player with a popup. ReloginState sends the
 * same request without asking for a profile, refreshing the session or staying offline, and never
 * moves to another state. SocialBindLoginState logs into a social platform and then enters
 * LoginState. SocialBindState sends a bind request and, once binding succeeds or is accepted,
 * enters a fresh LoginState.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Games.Scripts.MgSdk;
using Social;
using JALDATIX.Framework;
using ShaderPropertyPair = System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>>;

public class LoginState : ConnectState
{
    /// <summary>
    /// Set to the name of the protocol just sent; ReloginState uses it to look up the error code
    /// passed to ChangeToOffLine.
    /// </summary>
    protected string protocolStr = "";

    /// <summary>
    /// Sets the request's getProfile flag; ReloginState overrides it to return false.
    /// </summary>
    public virtual bool GetProfile()
    {
        return true;
    }

    public override void OnEnter()
    {
        // Clears the session token before a new login; OnSuccess sets it again from the response.
        Singleton<NetworkManager>.Instance.token = "";
        Singleton<MgManager>.Instance.Login((success, uid) =>
        {
            if (!success)
            {
                Debug.LogError("mg login failed");
                Singleton<UIManager>.Instance.HideIndicator();
                // The offline text is formatted with 0 as its argument, and the dialog's button
                // restarts LoginManager.
                var offlineInfo = string.Format(JALDATIX.Localization.L(EnumTextKey.key_error_tips_offline), 0);
                Singleton<UIManager>.Instance.ShowMsgBox(offlineInfo,   JALDATIX.Localization.L(EnumTextKey.ui_facebook_login), arg =>
                {
                    Singleton<LoginManager>.Instance.Start();
                }, true, false);
                // No C2SLogin is sent on this path; the player has to retry through the dialog.
                return;
            }

            var protocol = new C2SLogin();

            protocolStr = protocol.Protocol;

            var basic = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;

            var token = SingletonPersistent<SocialManager>.Instance.GetSocialAuthToken(SocialPlatformType.Facebook);
            // Each social token is added only when it is non-empty.
            if (!string.IsNullOrEmpty(token))
            {
                protocol.facebookToken = token;
            }

            var appleId = SingletonPersistent<SocialManager>.Instance.GetSocialAuthToken(SocialPlatformType.Apple);
            if (!string.IsNullOrEmpty(appleId))
            {
                protocol.appleId = appleId;

                // If the stored Apple id is different from the current one, the Facebook token is
                // blanked, so the request carries only the current Apple identity.
                if (!string.IsNullOrEmpty(basic.appleId) && basic.appleId != appleId)
                {
                    protocol.facebookToken = "";
                }
            }

            protocol.deviceId = uid;
            // The checksum is the Sha1 of deviceId joined with the app secret.
            protocol.checksum = Sha1.HashEx(protocol.deviceId + Config.GetAppSecret());
            protocol.platform = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
            protocol.getProfile = GetProfile();
            Singleton<LoginManager>.Instance.m_loginsState = "LoggingIn";
            // Both callbacks go to the virtual OnSuccess and OnError, so subclasses reuse this
            // send path.
            Singleton<NetworkManager>.Instance.Send(
                protocol,
                (obj, response) =>
                {
                    UnityEngine.Debug.Log("Login: Net OnFinished.");
                    OnSuccess(obj);
                },
                (arg1, arg2) =>
                {
                    UnityEngine.Debug.Log("Login: Net OnError.");
                    OnError(arg1, arg2);
                }
            );
        });
    }

    public override void OnExit()
    {
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        var protocol = baseProtocol as S2CLogin;

        Singleton<LoginManager>.Instance.m_IsOffLine = true;

        int errno = protocol.errno;
        // Every later step in this branch reads protocol.data, so it depends on a successful
        // errno.
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            Debug.LogFormat("Login: id={0}, minVersion={1}, targetVersion={2}", protocol.data.playerId, protocol.data.config.versionLimit.minVersion, protocol.data.config.versionLimit.targetVersion);

            //login s2c
            Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage = protocol.data.has_unread_messages;

            Singleton<BackgroundDataManager>.Instance.MinUpdateVersion = protocol.data.config.versionLimit.minVersion;
            Singleton<BackgroundDataManager>.Instance.TargetUpdateVersion = protocol.data.config.versionLimit.targetVersion;
            Singleton<PromotionManager>.Instance.Init(protocol.data.config.crossPromo);
            Singleton<NetworkManager>.Instance.SetPlayerId(protocol.data.playerId);
            Singleton<NetworkManager>.Instance.token = protocol.data.token;
            Singleton<NetworkManager>.Instance.secret = protocol.data.secret;
            Singleton<NetworkManager>.Instance.serverTime = protocol.data.timestamp;
            // The bias is server time minus the local millisecond clock; for example, server 10000
            // and local 9000 give 1000.
            Singleton<NetworkManager>.Instance.serverTimBias = protocol.data.timestamp - Utils.TotalMilliseconds();
            Config.mgPayLevel = protocol.data.switchPaymentLevelId;
            // The millisecond timestamp is integer-divided to seconds: 12345 becomes 12.
            NewTimeUtils.SyncServerTime((int)(protocol.data.timestamp / 1000));

            // The crash user id is set only when the player id is positive.
            if (Singleton<NetworkManager>.Instance.playerId > 0)
            {
                Singleton<CrashManager>.Instance.userId = Singleton<NetworkManager>.Instance.playerId.ToString();
            }

            //abtest
            var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            storage.global.IsDirtyActive = false;
            var localAbTestData = storage.global.abtestsInfo;
            // Server A/B data is taken only when there is no local group data, so an existing
            // assignment is kept.
            if (localAbTestData == null || localAbTestData.testGroup.Count == 0)
            {
                var testData = protocol.data.abtests;

                int gvMax = Singleton<Globals>.Instance.V.gvMax;

                bool haveAbTest = false;

                // Accepted only if gv and every group key are at most gvMax. For example, with
                // gvMax 3, gv 2 and keys {1,4}, the data is rejected at key 4.
                if (testData != null && testData.gv <= gvMax)
                {
                    haveAbTest = true;
                    foreach (var one in testData.testGroup)
                    {
                        int currentGv = one.Key;
                        if (currentGv > gvMax)
                        {
                            haveAbTest = false;
                            break;
                        }
                    }
                }
                if (haveAbTest)
                {
                    storage.global.abtestsInfo = protocol.data.abtests;
                    Singleton<ABTestManager>.Instance.AbTestDataFromServer = true;
                }
            }

            // The whole response stays on LoginManager for later readers.
            Singleton<LoginManager>.Instance.LoginProtocol = protocol;

            //profile
            storage.global.IsDirtyActive = true;
            if (protocol.data.config != null && protocol.data.config.switchFlag != null)
            {
                Singleton<BackgroundDataManager>.Instance.SetServerSwitchFlag(protocol.data.config.switchFlag);

                // The VIP customer feature is open only when the flag equals 1.
                Singleton<VipCustomerManager>.Instance.IsOpen = protocol.data.config.switchFlag.vipCustomer == 1;
                Singleton<VipCustomerManager>.Instance.RandomMapLevel();
            }

            if (protocol.data.region != null)
            {
                Singleton<LoginManager>.Instance.countryCodeFromServer = protocol.data.region.country_code;
            }


            // A profile in the response is reconciled with local data; without one, new storage is
            // created.
            if (protocol.data.profileData != null)
            {
                GetStorage(protocol.data.profileData);
            }
            else
            {
                CreateStorage();
                // The player id is set again after CreateStorage has reset storage and changed
                // state.
                Singleton<NetworkManager>.Instance.SetPlayerId(protocol.data.playerId);
            }
        }
        else
        {
            // IsIPFilter makes the login buttons show a message and stop instead of proceeding.
            if (errno == Singleton<HttpErrorCode>.Instance.V.DATABASE_UNKNOWN)
            {
                Singleton<LoginManager>.Instance.IsIPFilter = true;
            }

            Singleton<UIManager>.Instance.HideIndicator();
            //login failed, tell the user
            Singleton<LoginManager>.Instance.LoginEnd(false, errno);

            Singleton<LogMan>.Instance.LoginRecord("failed");

            Debug.LogWarningFormat("Login: error. errno = {0}, msg = {1}", errno, protocol.errmsg);
        }
    }

    /// <summary>
    /// The response code is passed to LoginEnd as the failure code.
    /// </summary>
    public override void OnError(long response, string error)
    {
        Singleton<UIManager>.Instance.HideIndicator();

        Singleton<LoginManager>.Instance.LoginEnd(false, response);
    }


    /// <summary>
    /// Resets storage and stamps the creation time from the server clock, the newbee duration, the
    /// local start seconds and device info. It then hands control to CreateStorageState and does
    /// not call LoginEnd itself.
    /// </summary>
    private void CreateStorage()
    {
        Debug.Log("create new storage");

        var storage = SingletonPersistent<StorageManager>.Instance.ResetStorage();
        storage.global.createTime = Singleton<NetworkManager>.Instance.serverTime;
        storage.global.newBee = Singleton<Globals>.Instance.V.newBeeDuration;
        storage.global.newBeeDec = Utils.TotalSeconds();
        var device = storage.device;
        device.region = DeviceHelper.GetRegion();
        device.pt = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
        device.ispad = DeviceHelper.IsiPad() ? 1 : 0;

        Singleton<LoginManager>.Instance.ChangeState(new CreateStorageState());

        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.CreateStorage, false);

        Singleton<LogMan>.Instance.LoginRecord("new");
    }

    private void GetStorage(ProfileData profileData)
    {
        var severStorage = profileData.storage;
        var uploadTime = profileData.updatedAt;
        var localStorage = SingletonPersistent<StorageManager>.Instance.GetStorage();

        // UseLocal and UseServer are settled here; any other result asks the player.
        var result = SingletonPersistent<StorageManager>.Instance.MergeStorage(severStorage, localStorage);

        if (result == StorageManager.StorageMergeResult.UseLocal)
        {
            // Every branch copies the server's updatedAt into the storage that is kept.
            localStorage.upload.uploadTime = uploadTime;

            Singleton<LoginManager>.Instance.LoginEnd(true, 0);

            // The local data won, so the profile upload to the server is requested.
            SingletonPersistent<StorageManager>.Instance.UploadProfileIfIdle(true);

            Singleton<LogMan>.Instance.LoginRecord("local");
        }
        else if (result == StorageManager.StorageMergeResult.UseServer)
        {
            // The server data won: local storage is replaced by the server copy and marked dirty
            // so it is saved.
            localStorage = SingletonPersistent<StorageManager>.Instance.ResetStorage(severStorage);

            localStorage.upload.uploadTime = uploadTime;
            SingletonPersistent<StorageManager>.Instance.SetDirty(true);

            Singleton<LoginManager>.Instance.LoginEnd(true, 0);

            Singleton<LogMan>.Instance.LoginRecord("server");
        }
        else
        {
            // Writes updatedAt into the server copy with its dirty tracking turned off for that
            // write.
            severStorage.upload.IsDirtyActive = false;
            severStorage.upload.uploadTime = uploadTime;
            severStorage.upload.IsDirtyActive = true;

            var profile = new ChooseProfileController.Profile
            {
                localStorage = localStorage,
                severStorage = severStorage
            };
            // LoginEnd waits until the player picks an option, because the callback is attached
            // only after the popup opens.
            Singleton<UIManager>.Instance.OpenPopWindow(
                "setting/Prefabs/Select_the_progress",
                obj =>
                {
                    (obj as ChooseProfileController).OnCallBack += (isChooseLocal) =>
                    {
                        if (isChooseLocal)
                        {
                            // A local profile with no creation time takes the server's creation
                            // time.
                            if (localStorage.global.createTime == 0)
                            {
                                localStorage.global.createTime = severStorage.global.createTime;
                            }

                            localStorage.upload.uploadTime = uploadTime;
                            // Both branches reconcile the kept profile's version map with the
                            // other side's map.
                            localStorage.versionMap.ResolveConflict(severStorage.versionMap);
                            SingletonPersistent<StorageManager>.Instance.UploadProfileIfIdle(true);

                            Singleton<LogMan>.Instance.LoginRecord("local");
                        }
                        else
                        {
                            // The local map is saved first because ResetStorage replaces
                            // localStorage.
                            var localVersionMap = localStorage.versionMap;
                            localStorage = SingletonPersistent<StorageManager>.Instance.ResetStorage(severStorage);
                            localStorage.upload.uploadTime = uploadTime;
                            localStorage.versionMap.ResolveConflict(localVersionMap);
                            SingletonPersistent<StorageManager>.Instance.SetDirty(true);
                            Singleton<LogMan>.Instance.LoginRecord("server");
                        }
                        Singleton<LoginManager>.Instance.LoginEnd(true, 0);
                    };
                },
                profile
                
                );
        }

        // Recorded right away in every branch, even while the popup is still waiting.
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LoadStorage, false);
    }
}

/// <summary>
/// Refreshes the session while offline. It requests no profile and does not touch storage.
/// </summary>
public class ReloginState : LoginState
{
    public override bool GetProfile()
    {
        return false;
    }

    public override void OnEnter()
    {
        // Clears the offline flag before the shared send path runs.
        Singleton<LoginManager>.Instance.m_IsOffLine = false;
        Singleton<NetworkManager>.Instance.token = "";
        base.OnEnter();
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        var protocol = baseProtocol as S2CLogin;

        if (protocol.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            Singleton<NetworkManager>.Instance.token = protocol.data.token;
            Singleton<NetworkManager>.Instance.secret = protocol.data.secret;
            Singleton<NetworkManager>.Instance.serverTime = protocol.data.timestamp;
            Singleton<NetworkManager>.Instance.serverTimBias = protocol.data.timestamp - Utils.TotalMilliseconds();
            NewTimeUtils.SyncServerTime((int)(protocol.data.timestamp / 1000));
            // A zero player id in the response leaves the current id unchanged.
            if (protocol.data.playerId != 0)
            {
                Singleton<NetworkManager>.Instance.SetPlayerId(protocol.data.playerId);
            }
            DebugUtil.Log("Relogin success");

            // Tells listeners that the offline state may have changed after a successful relogin.
            EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
        }
        else
        {
            //whatever, stay offline
            Singleton<LoginManager>.Instance.ChangeToOffLine(
                Singleton<HttpManager>.Instance.GetErrorCode(protocolStr, Singleton<HttpErrorCode>.Instance.V.NET_ERR),
                true);
        }
        //do not change state
        Singleton<LoginManager>.Instance.ChangeState(null);
    }

    /// <summary>
    /// The state is cleared before offline handling, the reverse of the order used in OnSuccess.
    /// </summary>
    public override void OnError(long response, string error)
    {
        //do not change state
        Singleton<LoginManager>.Instance.ChangeState(null);

        //whatever, stay offline
        Singleton<LoginManager>.Instance.ChangeToOffLine(
            Singleton<HttpManager>.Instance.GetErrorCode(protocolStr, Singleton<HttpErrorCode>.Instance.V.NET_ERR),
            true);

        DebugUtil.Log("S2CLogin Net OnError.responseCode:{0},error:{1}", response, error);
    }
}

/// <summary>
/// Logs into one social platform. On success it enters LoginState, which reads that platform's
/// token through GetSocialAuthToken.
/// </summary>
public class SocialBindLoginState : ConnectState
{
    private SocialPlatformType _socialPlatform;

    public SocialBindLoginState(SocialPlatformType socialPlatform)
    {
        _socialPlatform = socialPlatform;
    }

    public override void OnEnter()
    {
        // Records which platform is being bound; OnBindAbort resets it to None.
        SingletonPersistent<SocialManager>.Instance.bindingPlatformType = _socialPlatform;

        SingletonPersistent<SocialManager>.Instance.Login(_socialPlatform, success =>
        {
            if (success)
            {
                Debug.Log("Social Bind: Login" + _socialPlatform);
                // LoginController reacts to this event only on failure, so success just moves on
                // to LoginState.
                EventManager.Instance.Trigger<SocialLoginEndEvent>().Data(true).Trigger();
                Singleton<LoginManager>.Instance.ChangeState(new LoginState());
            }
            else
            {
                Debug.Log("Social Bind: binding failed, social login failed " + _socialPlatform);

                // Shows the failure notice, then OnBindAbort clears the state.
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_failnotice, EnumTextKey.common_ok, null);

                OnBindAbort();
            }
        }, true);
    }

    private void OnBindAbort()
    {
        SingletonPersistent<SocialManager>.Instance.bindingPlatformType = SocialPlatformType.None;

        Singleton<UIManager>.Instance.HideIndicator();

        // With no active state, the false event lets LoginController show the login buttons again.
        Singleton<LoginManager>.Instance.ChangeState(null);
        EventManager.Instance.Trigger<SocialLoginEndEvent>().Data(false).Trigger();
    }
}

/// <summary>
/// Sends C2SBind with the stored Facebook user token as a form field. On success, or once the
/// player accepts a profile conflict, it restarts login through OnBindLogin.
/// </summary>
public class SocialBindState : LoginState
{
    public override void OnEnter()
    {
        C2SBind protocol = new C2SBind();

        protocolStr = protocol.Protocol;

        UserInfo userInfo = Singleton<OldSocialManager>.Instance.GetUserInfo();

        WWWForm rawPost = new WWWForm();
        rawPost.AddField("facebookToken", userInfo.userToken);

        Singleton<NetworkManager>.Instance.Send(
            protocol,
            (obj, response) =>
            {
                UnityEngine.Debug.Log("Login: Net OnFinished.");
                OnSuccess(obj);
            },
            (arg1, arg2) =>
            {
                UnityEngine.Debug.Log("Login: Net OnError.");
                OnError(arg1, arg2);
            },
            null,
            rawPost,
            true
            );
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        int errno = baseProtocol.errno;
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            Debug.Log("Social Bind: success, begin login.");
            Singleton<OldSocialManager>.Instance.SaveSocialData();
            OnBindLogin();
        }
        else if (errno == Singleton<HttpErrorCode>.Instance.V.PROFILE_EXISTS)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_choose,
                EnumTextKey.common_ok,
                arg =>
                {
                    // Choice 0 resets local storage and continues with the bound account; any
                    // other choice aborts the bind.
                    if ((int)arg == 0)
                    {
                        SingletonPersistent<StorageManager>.Instance.ResetStorage();
                        Singleton<OldSocialManager>.Instance.SaveSocialDataSilent();
                        OnBindLogin();
                    }
                    else
                    {
                        //messageBox will ensure hideIndicator, so show msgbox first
                        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_abort, EnumTextKey.common_ok, null);
                        OnBindAbort();
                    }
                });
        }
        else
        {
            Debug.LogWarningFormat("Social Bind: bind failed. errno = {0}, msg = {1}", errno, baseProtocol.errmsg);
            //messageBox will ensure hideIndicator, so show msgbox first
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_failnotice, EnumTextKey.common_ok, null);
            OnBindAbort();
        }
    }

    public override void OnError(long response, string error)
    {
        Debug.LogWarningFormat("Social Bind: bind network error. response = {0}, error = {1}", response, error);
        //messageBox will ensure hideIndicator, so show msgbox first
        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.UI_fbpanel_failnotice, EnumTextKey.common_ok, null);
        OnBindAbort();
    }

    private void OnBindAbort()
    {
        // Unlike SocialBindLoginState's abort, this also logs out of OldSocialManager and fires no
        // event.
        Singleton<OldSocialManager>.Instance.Logout();
        Singleton<UIManager>.Instance.HideIndicator();

        Singleton<LoginManager>.Instance.ChangeState(null);
    }

    private void OnBindLogin()
    {
        // Clears the session token before a fresh LoginState sends its own request.
        Singleton<NetworkManager>.Instance.token = "";
        Singleton<LoginManager>.Instance.ChangeState(new LoginState());
    }
}
