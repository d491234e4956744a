/*
 * Keeps one cached user record, two cached friend lists and a set of pending callbacks. Public
 * request methods either answer at once from the cache or login and permission checks, or store
 * the caller's callback in a field. The matching On* handler later invokes that stored callback
 * once and clears it. Separate save methods copy the cached user's id, name and email into
 * persistent storage and a global local value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 旧的FB服务，主要用于非小游戏情况
/// </summary>
public class OldSocialManager : Singleton<OldSocialManager> {

    public readonly string CONTEXT_USER_INFO = "context_user_info";
    public readonly string CONTEXT_REQ_PERMISSION = "context_req_permission";
    public readonly string CONTEXT_INVITABLE_FRIENDS = "context_invited_friends";
    public readonly string CONTEXT_GAME_FRIENDS = "context_game_friends";
    public readonly string CONTEXT_INVITE_FRIENDS = "context_invite_friends";
    public readonly string CONTEXT_SEND_MESSAGE = "context_send_message";

    /// <summary>
    /// Result code passed to the friend-list callbacks when the "user_friends" permission check
    /// fails; they pass 0 for success and 10 when not logged in.
    /// </summary>
    public static readonly int CODE_NO_PERMISSION = 779;

    /// <summary>
    /// Set by the first Init call only.
    /// </summary>
    string _context;

    /// <summary>
    /// Pending-callback slots hold at most one callback each: a new request overwrites any earlier
    /// pending one, and the matching On* handler invokes it once and then sets it to null.
    /// </summary>
    private Action<bool> onLoggedIn;
    private Action<bool, string> onPermissionRequested;
    private Action<int, List<FriendInfo>> _onGetInvitableFriends;
    private Action<int, List<FriendInfo>> onGetGameFriends;
    private Action<int, string[]> onFriendsInvited;
    private Action<int, string[]> onMessageSent;
    private Action<int, string> onShared;


    private bool isInited = false;



    /// <summary>
    /// Only the first call has any effect, so a context passed to a later call is ignored.
    /// </summary>
    public void Init(string context) {
        if (isInited) return;
        isInited = true;

        _context = context;
    }

    public void Logout() {
    }

    public bool IsLoggedIn() {
        return false;
    }

    /// <summary>
    /// Null when there is no cached user record.
    /// </summary>
    public string Token {
        get {
            var ret = GetUserInfo();
            return ret != null ? ret.userToken : null;
        }
    }

    UserInfo m_UserInfo;
    public UserInfo GetUserInfo() {
        return m_UserInfo;
    }

    /// <summary>
    /// Runs the callback synchronously: with no user record it reports false with a null status,
    /// otherwise the permission list decides. The no-user branch calls the callback without a null
    /// check.
    /// </summary>
    public void HasPermission(string permission, Action<bool, string> callback) {
        if (GetUserInfo() != null) { 
            HasPermissionLocal(permission, callback);
        } else { 
            callback(false, null);
        }
    }

    /// <summary>
    /// Granted means Utils.ArrayFindIndex finds the permission in userPermissions at a non-negative
    /// index; the status passed back is the empty string in both outcomes, and a null callback is
    /// skipped.
    /// </summary>
    void HasPermissionLocal(string permission, Action<bool, string> callback) {
        string status = "";
        var ret = GetUserInfo();
        if (ret != null) { 
            if (Utils.ArrayFindIndex(ret.userPermissions, (obj) => { return obj == permission; }) >= 0) {
                if (callback != null) {
                    callback(true, status);
                }
                return;
            }
        }
        if (callback != null) {
            callback(false, status);
        }
    }

    /// <summary>
    /// Three outcomes: already granted gives callback(true, null) at once, a "declined" status
    /// takes no action, and any other refusal goes on to _RequestPermission with the same callback.
    /// </summary>
    public void RequestPermission(string permission, Action<bool, string> callback) {
        HasPermission(permission, delegate (bool ret, string status) {
            if (ret) { //已经允许了
                callback(true, null);
            } else if (status == "declined") { //需要提示要到setting界面去开启
               
            } else { //没有允许，但是可以请求
                _RequestPermission(permission, callback);
            }
        });
    }

    void _RequestPermission(string permission, Action<bool, string> callback) {
    }

    /// <summary>
    /// Filled by OnGetGameFriends and OnGetInvitableFriends; once set, the Get methods return them
    /// with code 0 before any login or permission check.
    /// </summary>
    List<FriendInfo> m_GameFriends;
    List<FriendInfo> m_InvitableFriends;
    /// <summary>
    /// Checks run in order: cached list (code 0), login (code 10), then permission
    /// (CODE_NO_PERMISSION). Only when all pass is the callback stored for OnGetInvitableFriends.
    /// </summary>
    public void GetInvitableFriends(Action<int, List<FriendInfo>> callback) {
        if (m_InvitableFriends != null) {
            callback(0, m_InvitableFriends);
            return;
        }
        if (!IsLoggedIn()) {
            callback(10, null);
            return;
        }
        HasPermission("user_friends", delegate (bool ret, string status) {
            if (ret) {
                _onGetInvitableFriends = callback;
            } else {
                callback(CODE_NO_PERMISSION, null);
            }
        });
    }

    /// <summary>
    /// Same order of checks as GetInvitableFriends, but the callback is kept for OnGetGameFriends
    /// and fills the game-friends cache.
    /// </summary>
    public void GetGameFriends(Action<int, List<FriendInfo>> callback) {
        if (m_GameFriends != null) {
            callback(0, m_GameFriends);
            return;
        }
        if (!IsLoggedIn()) {
            callback(10, null);
            return;
        }
        HasPermission("user_friends", delegate (bool ret, string status) {
            if (ret) {
                onGetGameFriends = callback;
            } else {
                callback(CODE_NO_PERMISSION, null);
            }
        });
    }

    public string GetAvatarURL(string userId, int preferedWidth, int preferedHeight) {
        return "";
    }

    /// <summary>
    /// Stores the callback, replacing any invite callback still pending.
    /// </summary>
    public void InviteFriends(List<string> friends, string message, Action<int, string[]> callback) {
        onFriendsInvited = callback;
    }

    public void SendMessageToFriends(List<string> friends, string message, Action<int, string[]> callback) {
        onMessageSent = callback;
    }

    /// <summary>
    /// Returns true only when logged in and the stored fbId is non-empty. When isPopBind is set, a
    /// failed check also opens the login popup.
    /// </summary>
    public bool CheckBind(bool isPopBind = false) {
        if (!IsLoggedIn() || string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbId)) {
            if (isPopBind)
                Singleton<UIManager>.Instance.ShowSubPopWindow("Facebook/Prefabs/facebook_login", null, null, null);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the global "FBID" value, with an empty string when it is absent.
    /// </summary>
    public string GetLocalFBID() {
        return LocalStorage.GetGlobalString("FBID", "");
    }

    public void SetLocalFBID(string fbId) {
        LocalStorage.SetGlobalString("FBID", fbId);
    }

    /// <summary>
    /// Returns at once unless logged in. It stores the user id as the local FBID, then copies each
    /// non-empty id, name or email field into storage basic, but only where it differs from the
    /// stored value.
    /// </summary>
    public void SaveSocialData() {
        if (!IsLoggedIn()) {
            return;
        }

        UserInfo info = GetUserInfo();
        if (!string.IsNullOrEmpty(info.userId))
            SetLocalFBID(info.userId);

        StorageBasic b = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        if (!string.IsNullOrEmpty(info.userId) && b.fbId != info.userId)
            b.fbId = info.userId;
        if (!string.IsNullOrEmpty(info.userName) && b.fbName != info.userName)
            b.fbName = info.userName;
        if (!string.IsNullOrEmpty(info.email) && b.fbEmail != info.email)
            b.fbEmail = info.email;
    }

    /// <summary>
    /// save data silently
    /// </summary>
    public void SaveSocialDataSilent() {
        if (!IsLoggedIn()) {
            return;
        }

        UserInfo info = GetUserInfo();
        if (!string.IsNullOrEmpty(info.userId))
            SetLocalFBID(info.userId);

        StorageBasic b = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        // The field writes happen while IsDirtyActive is false, and the flag is set back to true
        // afterwards. SaveSocialData does the same writes without touching the flag.
        b.IsDirtyActive = false;

        if (!string.IsNullOrEmpty(info.userId) && b.fbId != info.userId)
            b.fbId = info.userId;
        if (!string.IsNullOrEmpty(info.userName) && b.fbName != info.userName)
            b.fbName = info.userName;
        if (!string.IsNullOrEmpty(info.email) && b.fbEmail != info.email)
            b.fbEmail = info.email;

        b.IsDirtyActive = true;
    }

    #region FBManager.FbApi callback

    public void OnLoggedOut(string context) {
    }


    /// <summary>
    /// Code 0 means success with a null status. Any other code becomes the status string, for
    /// example 5 becomes "5", and is logged as an error before the pending callback is invoked and
    /// cleared.
    /// </summary>
    public void OnPermissionChanged(int code, string context) {
        bool isSuccess = true;
        string status = null;
        if (code != 0) {
            isSuccess = false;
            status = code.ToString();
            Debug.LogErrorFormat("SocialManager: OnPermissionChanged error. {0}", status);
        }
        if (onPermissionRequested != null) {
            onPermissionRequested(isSuccess, status);
            onPermissionRequested = null;
        }
    }

    /// <summary>
    /// An error code delivers (code, null) and leaves the cache alone. On success each id becomes a
    /// FriendInfo carrying only userId, so {"a","b"} gives two entries. A null fbIds keeps the
    /// previous cache, which may itself be null, and that is what is delivered.
    /// </summary>
    public void OnGetInvitableFriends(int code, string[] fbIds) {
        if (code != 0) {
            Debug.LogError(string.Format("SocialManager: OnGetInvitableFriends error. {0}", code));
            if (_onGetInvitableFriends != null) {
                _onGetInvitableFriends(code, null);
                _onGetInvitableFriends = null;
            }
        }
        else {
            if (fbIds != null) {
                m_InvitableFriends = new List<FriendInfo>();
                for (int i = 0; i < fbIds.Length; i++) {
                    m_InvitableFriends.Add(new FriendInfo { userId = fbIds[i] });
                }
            }
            if (_onGetInvitableFriends != null) {
                _onGetInvitableFriends(code, m_InvitableFriends);
                _onGetInvitableFriends = null;
            }
        }
    }

    /// <summary>
    /// Same handling as OnGetInvitableFriends, applied to the game-friends cache and callback.
    /// </summary>
    public void OnGetGameFriends(int code, string[] fbIds) {
        if (code != 0) {
            Debug.LogErrorFormat("SocialManager: OnGetGameFriends error. {0}", code.ToString());
            if (onGetGameFriends != null) {
                onGetGameFriends(code, null);
                onGetGameFriends = null;
            }
        }
        else {
            if (fbIds != null) {
                m_GameFriends = new List<FriendInfo>();
                for (int i = 0; i < fbIds.Length; i++) {
                    m_GameFriends.Add(new FriendInfo { userId = fbIds[i] });
                }
            }
            if (onGetGameFriends != null) {
                onGetGameFriends(code, m_GameFriends);
                onGetGameFriends = null;
            }
        }
    }

    public void OnMessageSent(int code, string[] successFriendIds) {
    }

    /// <summary>
    /// ret 1 is treated as success, and any other value as failure with info holding the error
    /// text. The pending share callback receives ret and info unchanged and is cleared.
    /// </summary>
    public void OnShareCallback(string pluginId, int ret, string info) {
        if (ret == 1) {
            Debug.LogFormat("QA-DEBUG: Share callback, success. use app package name is {0}", info);
        }
        else {
            Debug.LogFormat("QA-DEBUG: Share callback, failed. error = {0}", info);
        }

        if (onShared != null) {
            onShared(ret, info);
            onShared = null;
        }
    }
    #endregion


    bool _canFirstReward = false;
    /// <summary>
    /// Stores cb for OnShareCallback, replacing any share callback still pending, and resets
    /// _canFirstReward to false.
    /// </summary>
    public void Share(string title, string message, string imageUri, string shareLink, string info, Action<int, string> cb = null, bool canFirstReward = true) {
        _canFirstReward = false;
        onShared = cb;
    }
}
