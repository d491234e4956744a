using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

namespace Social
{
    /// <summary>
    /// The game's social sign-in (Facebook, Apple): the platforms, the binding under way, the
    /// tokens and the saved account. The sign-in itself is the phone's service, asked through the
    /// Android bridge (class NativeSocialPlatform.JAVA_CLASS); with no such service a platform
    /// reports itself unsupported and nothing is logged in.
    /// </summary>
    public class SocialManager : SingletonPersistent<SocialManager>
    {
        /// <summary>
        /// The platform whose account is being bound to the player by a login under way; None when no binding runs.
        /// </summary>
        public SocialPlatformType bindingPlatformType = SocialPlatformType.None;

        private readonly Dictionary<SocialPlatformType, NativeSocialPlatform> m_Platforms = new Dictionary<SocialPlatformType, NativeSocialPlatform>();

        public bool IsBinding
        {
            get { return bindingPlatformType != SocialPlatformType.None; }
        }

        /// <summary>
        /// Sets up the platforms the game offers; a platform already set up is kept as it is.
        /// </summary>
        public void Init(List<SocialPlatformType> platforms)
        {
            if (platforms == null)
            {
                return;
            }

            foreach (SocialPlatformType type in platforms)
            {
                if (type == SocialPlatformType.None || type == SocialPlatformType.Count || m_Platforms.ContainsKey(type))
                {
                    continue;
                }

                NativeSocialPlatform platform = new NativeSocialPlatform(type, gameObject.name);
                platform.Init();
                m_Platforms.Add(type, platform);
            }
        }

        /// <summary>
        /// The platform if it was set up and the phone supports it, else null.
        /// </summary>
        public ISocialPlatform GetSocialPlatform(SocialPlatformType type)
        {
            return GetPlatform(type);
        }

        public bool IsSocialLoggedIn(SocialPlatformType type)
        {
            NativeSocialPlatform platform = GetPlatform(type);
            return platform != null && platform.IsLoggedIn();
        }

        /// <summary>
        /// The platform's token for the game server (for Apple its user id); null when not logged in.
        /// </summary>
        public string GetSocialAuthToken(SocialPlatformType type)
        {
            NativeSocialPlatform platform = GetPlatform(type);
            if (platform == null || !platform.IsLoggedIn())
            {
                return null;
            }
            return platform.GetAuthToken();
        }

        /// <summary>
        /// Signs in to the platform; the callback (may be null) hears whether it worked. An unsupported platform
        /// fails on the next frame, as the phone's answer would come. Without force a session that is already open counts as a success; with force the
        /// player signs in again, so the token is a fresh one.
        /// </summary>
        public void Login(SocialPlatformType type, Action<bool> callback, bool force)
        {
            NativeSocialPlatform platform = GetPlatform(type);
            if (platform == null)
            {
                Debug.Log("Social: " + type + " is not supported on this device");
                if (callback != null)
                {
                    JALDATIX.Framework.TimerUtil.Timer.StartNextFrame(() => callback(false));
                }
                return;
            }

            if (!force && platform.IsLoggedIn())
            {
                if (callback != null)
                {
                    callback(true);
                }
                return;
            }

            platform.LogIn(result =>
            {
                if (callback != null)
                {
                    callback(result == ActionResult.Success);
                }
            });
        }

        public void LoginOut(SocialPlatformType type)
        {
            NativeSocialPlatform platform = GetPlatform(type);
            if (platform != null)
            {
                platform.LogOut();
            }
        }

        /// <summary>
        /// Bound to Facebook: logged in there and the save holds the Facebook id.
        /// </summary>
        public bool IsBoundFb()
        {
            return IsSocialLoggedIn(SocialPlatformType.Facebook)
                   && !string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbId);
        }

        /// <summary>
        /// The login screen is needed (to choose guest or a social account) unless a social session is already
        /// open on this device.
        /// </summary>
        public bool NeedShowLogin()
        {
            foreach (KeyValuePair<SocialPlatformType, NativeSocialPlatform> kv in m_Platforms)
            {
                if (kv.Value.IsSupport && kv.Value.IsLoggedIn())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the signed-in account (id, name, e-mail) into the save: the fb* fields for Facebook, the apple*
        /// fields for Apple. Empty values never overwrite stored ones.
        /// </summary>
        public void SaveSocialData(SocialPlatformType type)
        {
            NativeSocialPlatform platform = GetPlatform(type);
            if (platform == null || !platform.IsLoggedIn())
            {
                return;
            }

            platform.FetchUserInfo((result, info) =>
            {
                if (result != ActionResult.Success || info == null)
                {
                    return;
                }

                StorageBasic basic = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
                string name = info.originalName;
                if (type == SocialPlatformType.Facebook)
                {
                    if (!string.IsNullOrEmpty(info.id))
                    {
                        LocalStorage.SetGlobalString("FBID", info.id);
                        if (basic.fbId != info.id)
                            basic.fbId = info.id;
                    }
                    if (!string.IsNullOrEmpty(name) && basic.fbName != name)
                        basic.fbName = name;
                    if (!string.IsNullOrEmpty(info.email) && basic.fbEmail != info.email)
                        basic.fbEmail = info.email;
                }
                else if (type == SocialPlatformType.Apple)
                {
                    if (!string.IsNullOrEmpty(info.id) && basic.appleId != info.id)
                        basic.appleId = info.id;
                    if (!string.IsNullOrEmpty(name) && basic.appleName != name)
                        basic.appleName = name;
                }
            });
        }

        /// <summary>
        /// A name as shown: at most len characters (whole characters, so an emoji is not cut in two); null gives
        /// an empty name.
        /// </summary>
        public string GetNameDescription(string name, int len)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }

            StringInfo info = new StringInfo(name);
            if (len < 0 || info.LengthInTextElements <= len)
            {
                return name;
            }
            return info.SubstringByTextElements(0, len);
        }

        /// <summary>
        /// The phone's answer to a login: "platform,result" with result success, fail or cancel.
        /// </summary>
        public void OnSocialLoginFinish(string message)
        {
            string[] parts = string.IsNullOrEmpty(message) ? new string[0] : message.Split(',');
            SocialPlatformType type;
            if (parts.Length < 2 || !Enum.TryParse(parts[0], true, out type))
            {
                Debug.LogError("Social: bad login answer " + message);
                return;
            }

            NativeSocialPlatform platform;
            if (m_Platforms.TryGetValue(type, out platform))
            {
                platform.OnLoginFinish(parts[1]);
            }
        }

        private NativeSocialPlatform GetPlatform(SocialPlatformType type)
        {
            NativeSocialPlatform platform;
            if (m_Platforms.TryGetValue(type, out platform) && platform.IsSupport)
            {
                return platform;
            }
            return null;
        }
    }

    /// <summary>
    /// A social platform served by the phone. Static calls on JAVA_CLASS, each with the platform's name
    /// ("Facebook", "Apple") first: isSupported, init, isLoggedIn, getAuthToken (strings and booleans answered
    /// at once), logout, getUserInfo (a JSON object {"id","name","email"}), and login(platform, gameObjectName,
    /// callbackMethod), answered later by UnitySendMessage(gameObjectName, callbackMethod, "platform,result").
    /// </summary>
    public class NativeSocialPlatform : ISocialPlatform
    {
        public const string JAVA_CLASS = "com.mg.sdk.Social";
        public const string LOGIN_CALLBACK = "OnSocialLoginFinish";

        private readonly SocialPlatformType m_Type;
        private readonly string m_ReceiverName;
        private bool m_IsSupport;
        private bool m_IsInitialized;
        private Action<ActionResult> m_LoginCallback;

        public NativeSocialPlatform(SocialPlatformType type, string receiverName)
        {
            m_Type = type;
            m_ReceiverName = receiverName;
        }

        public SocialPlatformType platformType
        {
            get { return m_Type; }
        }

        public bool IsSupport
        {
            get { return m_IsSupport; }
        }

        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        public void Init()
        {
            if (m_IsInitialized)
            {
                return;
            }
            m_IsInitialized = true;
            m_IsSupport = Ask<bool>("isSupported");
            if (m_IsSupport)
            {
                Call("init");
            }
        }

        public bool IsLoggedIn()
        {
            return m_IsSupport && Ask<bool>("isLoggedIn");
        }

        /// <summary>
        /// Only the latest login waits for the answer: a second login before it replaces the first callback.
        /// </summary>
        public void LogIn(Action<ActionResult> callback)
        {
            if (!m_IsSupport)
            {
                if (callback != null)
                {
                    callback(ActionResult.Fail);
                }
                return;
            }

            m_LoginCallback = callback;
            Call("login", m_ReceiverName, LOGIN_CALLBACK);
        }

        public void OnLoginFinish(string result)
        {
            ActionResult actionResult = ActionResult.Fail;
            if (result == "success")
            {
                actionResult = ActionResult.Success;
            }
            else if (result == "cancel")
            {
                actionResult = ActionResult.Cancel;
            }

            Action<ActionResult> callback = m_LoginCallback;
            m_LoginCallback = null;
            if (callback != null)
            {
                callback(actionResult);
            }
        }

        public void LogOut()
        {
            if (m_IsSupport)
            {
                Call("logout");
            }
        }

        public void FetchUserInfo(Action<ActionResult, UserInfo> callback)
        {
            if (callback == null)
            {
                return;
            }

            string json = IsLoggedIn() ? Ask<string>("getUserInfo") : null;
            JSONNode node = string.IsNullOrEmpty(json) ? null : JSON.Parse(json);
            if (node == null || node["id"] == null)
            {
                callback(ActionResult.Fail, null);
                return;
            }

            UserInfo info = new UserInfo();
            info.id = node["id"].Value;
            info.name = node["name"] != null ? node["name"].Value : "";
            info.email = node["email"] != null ? node["email"].Value : "";
            callback(ActionResult.Success, info);
        }

        public string GetAuthToken()
        {
            return m_IsSupport ? Ask<string>("getAuthToken") : null;
        }

        private T Ask<T>(string method)
        {
            using (AndroidJavaClass bridge = new AndroidJavaClass(JAVA_CLASS))
            {
                return bridge.CallStatic<T>(method, m_Type.ToString());
            }
        }

        private void Call(string method, params object[] args)
        {
            object[] all = new object[args.Length + 1];
            all[0] = m_Type.ToString();
            Array.Copy(args, 0, all, 1, args.Length);
            using (AndroidJavaClass bridge = new AndroidJavaClass(JAVA_CLASS))
            {
                bridge.CallStatic(method, all);
            }
        }
    }
}
