/*
 * Holds the one in-memory save, stamps each change with a per-device version counter, and drives
 * its upload and local write from the frame loop. Callers mark changes through SetDirty, which
 * raises both dirty flags and can queue an upload. Update counts frame time and hands off to
 * UploadProfileIfIdle, whose callback ends the cycle and, on failure, queues a retry and calls
 * MergeDirty on the storage. Local saves write the same JSON to EasyArchive and LocalStorage;
 * loading tries EasyArchive first and falls back to LocalStorage. MergeStorage picks the server or
 * local copy by player id, then by version maps.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Text;
using System;
using Games.Scripts.MgSdk;
using JALDATIX.Framework;

public class StorageManager : SingletonPersistent<StorageManager>
{
    /// <summary>
    /// The JSON save is written under this key in both local stores, and LoadFromLocal reads it
    /// back from both.
    /// </summary>
    private static readonly string STORAGE_KEY = "game_data";

    /// <summary>
    /// SetLastUpdateTime keeps at most this many entries in upload.updatingPath and drops the
    /// oldest ones from the front.
    /// </summary>
    private static readonly int REMOTE_PATH_LIMIT = 20;
    private static readonly int PATH_CHECK_LIMIT = 5;

    /// <summary>
    /// Seconds of frame time that Update adds up between upload attempts, unless a whole-storage or
    /// immediate upload is pending.
    /// </summary>
    public float m_UploadPeriod = 1f;
    /// <summary>
    /// When false, Update still clears isLocalDirty but writes nothing, so those changes are not
    /// saved locally later.
    /// </summary>
    public bool m_UseLocalData = false;
    /// <summary>
    /// Set to true only by a successful parse in LoadFromLocal, and set to false when neither store
    /// holds any text.
    /// </summary>
    public bool m_HaveLocalData = false;
    /// <summary>
    /// MergeStorage returns UseLocal and UseServer itself; any other value comes from the version
    /// map comparison.
    /// </summary>
    public enum StorageMergeResult
    {
        Error = 0,
        UseServer = 1,
        UseLocal = 2,
        Conflict = 3,
    }

    private Storage data;

    /// <summary>
    /// SetDirty sets it. UploadProfileIfIdle clears it just before sending, so changes made during
    /// a request mark it again.
    /// </summary>
    private bool isDirty = false;

    private bool isLocalDirty = false;

    /// <summary>
    /// True while an upload cycle is armed or in flight. Only the upload callback clears it.
    /// </summary>
    private bool isThisTimeUpload = false;

    /// <summary>
    /// A queued upload request. Update promotes it only when no cycle is armed, and a failed upload
    /// sets it again so the upload is retried.
    /// </summary>
    private bool isNextTimeUpload = false;

    /// <summary>
    /// While true, Update neither counts time nor starts uploads, but dirty state still builds up.
    /// </summary>
    private bool isInterruptUpload = false;

    private bool m_NextUploadWholeStorage = false;

    //ignore upload time and check idle of remote time
    private bool m_UploadImmediately = false;

    /// <summary>
    /// Frame time added up since the last upload attempt; reset to 0 each time an attempt is made.
    /// </summary>
    private float uploadTimes = 0;

    void Start()
    {
    }

    public static string GetStorageKey()
    {
        return STORAGE_KEY;
    }

    /// <summary>
    /// Example: SetDirty(true) with m_UploadPeriod 1 promotes the request on the next frame; once
    /// deltaTime adds up to 1.0, UploadProfileIfIdle runs and the counter goes back to 0.
    /// </summary>
    void Update()
    {
        var dt = Time.deltaTime;
        if(isDirty)
        {
            // A second SetDirty(true) during an in-flight upload stays queued until the callback
            // clears isThisTimeUpload.
            if(!isThisTimeUpload && isNextTimeUpload)
            {
                isThisTimeUpload = true;
                isNextTimeUpload = false;
            }
            if(isThisTimeUpload && !isInterruptUpload)
            {
                uploadTimes += dt;
                // Both override flags are cleared after the call, even if UploadProfileIfIdle
                // returned at once because HttpManager was busy.
                if(uploadTimes >= m_UploadPeriod || m_NextUploadWholeStorage || m_UploadImmediately)
                {
                    uploadTimes = 0f;
                    UploadProfileIfIdle(m_NextUploadWholeStorage);
                    m_NextUploadWholeStorage = false;
                    m_UploadImmediately = false;
                }
            }
        }

        if (isLocalDirty)
        {
            isLocalDirty = false;
            if (m_UseLocalData)
            {
                SaveToLocal();
            }
        }
    }

    /// <summary>
    /// Each device has its own counter, keyed by its open UDID. A device seen for the first time is
    /// added at 0 and becomes 1 here. The method does nothing when the UDID is null.
    /// </summary>
    void IncreaseVersion(Storage storage)
    {
        Dictionary<string, int> versions = storage.versionMap.versions;
        string openUDID = DeviceHelper.GetOpenUDID ();

        if (openUDID == null) return;

        if (!versions.ContainsKey(openUDID))
        {
            versions.Add(openUDID, 0);
        }
        versions[openUDID] += 1;
    }

    /// <summary>
    /// Turns off the version map's IsAutoDirty before bumping this device's counter. The version is
    /// only bumped when storage exists, but the dirty flags are raised either way.
    /// </summary>
    public void SetDirty(bool upload = false)
    {
        if(data != null)
        {
            data.versionMap.IsAutoDirty = false;
            IncreaseVersion(data);
        }

        isDirty = true;
        isLocalDirty = true;

        // A later call with upload false does not withdraw an upload request that is already
        // queued.
        if(!isNextTimeUpload)
        {
            isNextTimeUpload = upload;
        }
    }

    public void SetLocalDirty()
    {
        isLocalDirty = true;
    }

    public bool IsInterruptUpload
    {
        get { return isInterruptUpload; }
        set { isInterruptUpload = value; }
    }

    //ignore upload time and check idle of remote time
    public void SetUploadImmediately()
    {
        m_UploadImmediately = true;
    }

    public void SetNextUploadWholeStorage()
    {
        m_NextUploadWholeStorage = true;
    }

    public void SetUploadPeriod(float uploadPeriod)
    {
        m_UploadPeriod = uploadPeriod;
    }

    public Storage GetStorage()
    {
        return data;
    }

    public Storage ResetStorage()
    {
        Init();
        return data;
    }

    /// <summary>
    /// Swaps in the given object as it is, with no version bump and no dirty marking.
    /// </summary>
    public Storage ResetStorage(Storage newStorage)
    {
        data = newStorage;
        return data;
    }

    /// <summary>
    /// While HttpManager reports a storage upload in progress this returns early and leaves isDirty
    /// set, so Update tries again after the next period.
    /// </summary>
    public void UploadProfileIfIdle(bool uploadWhole = false)
    {
        if(Singleton<HttpManager>.Instance.m_IsUploadStorage)
        {
            return;
        }

        // An upload counts as successful only if the flag is true, the code equals SUCCESS and the
        // error text is empty.
        Action<bool, long, string> cb = (isSuccess, httpErrorCode, httpError) => {
            isThisTimeUpload = false;
            Singleton<HttpManager>.Instance.m_IsUploadStorage = false;

            if (!(isSuccess && httpErrorCode == Singleton<HttpErrorCode>.Instance.V.SUCCESS && string.IsNullOrEmpty(httpError)))
            {
                //retry next time
                isNextTimeUpload = true;
                //merge for upload next time
                data.MergeDirty();
            }
        };
        isDirty = false;
        Singleton<HttpManager>.Instance.UploadStorage(cb, uploadWhole);
    }

    /// <summary>
    /// Keeps only the last eight digits of time: 123456789 becomes 23456789. The list is edited
    /// with IsAutoDirty off. Only a local save is requested; no upload is queued.
    /// </summary>
    public void SetLastUpdateTime(long time)
    {
        if(data == null || data.upload == null)
        {
            return;
        }

        time %= 100000000;
        data.upload.IsAutoDirty = false;
        if(data.upload.updatingPath == null)
        {
            data.upload.updatingPath = new List<long>();
        }
        else
        {
            data.upload.updatingPath = data.upload.updatingPath;
        }
        data.upload.updatingPath.Add(time);
        int count = data.upload.updatingPath.Count;
        // With 21 entries realCount is 1, so indices 1 to 20 are copied and the oldest timestamp
        // is dropped.
        if(count > REMOTE_PATH_LIMIT)
        {
            int realCount = count - REMOTE_PATH_LIMIT;
            List<long> newPath = new List<long>();
            for(int i = realCount; i < count; i++)
            {
                newPath.Add(data.upload.updatingPath[i]);
            }
            data.upload.updatingPath = newPath;
        }
        data.upload.IsAutoDirty = true;

        SetLocalDirty();
    }
    

    /// <summary>
    /// The global StorageDirtyFlag.isDirtyActive switch stays off while defaults are written, so no
    /// field of the new storage starts out dirty. The switch is turned back on at the end.
    /// </summary>
    public void Init()
    {
        data = new Storage();
        StorageDirtyFlag.isDirtyActive = false;
        data.global.createTime = 0;
        data.global.installTime = Utils.TotalMilliseconds();
        GameUtils.InitProps();

        // generate uuid of the device
        data.basic.deviceId = DeviceHelper.GetOpenUDID();

        {
            TableAvatar defaultAdorn = GameUtils.GetDefaultAvatar(AvatarType.Adornment);
            // The default adornment is added only when GameUtils returns one.
            if (defaultAdorn != null)
            {
                data.avatar.adorns.Add(defaultAdorn.id);
            }
        }

        StorageDirtyFlag.isDirtyActive = true;
    }

    //Load Storage
    //priority: 
    //EasyArchive Local Storage => PlayerPrefs(PlayerRefs)
    public void LoadFromLocal()
    {
        string jsonStorageLocal = EasyArchive.Load(StorageManager.GetStorageKey());

        // If the EasyArchive text does not parse, the error is logged and the method falls through
        // to LocalStorage.
        if(!string.IsNullOrEmpty(jsonStorageLocal))
        {
            try
            {
                LoadJson(jsonStorageLocal);
                m_HaveLocalData = true;
                return;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("Error: LoadFromLocal-EasyArchive has invalid json. Exception = {0}", e.ToString());
                jsonStorageLocal = null;
            }
        }

        if(string.IsNullOrEmpty(jsonStorageLocal))
        {
            jsonStorageLocal = LocalStorage.GetGlobalString(StorageManager.GetStorageKey (), "");
        }

        if(string.IsNullOrEmpty(jsonStorageLocal))
        {
            m_HaveLocalData = false;
            return;
        }
        
        try
        {
            LoadJson(jsonStorageLocal);
            m_HaveLocalData = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogErrorFormat("Error: LoadFromLocal-PlayerRefs has invalid json. Exception = {0}", e.ToString());
            jsonStorageLocal = null;
        }

    }

    /// <summary>
    /// The same JSON goes to both stores, so either one can satisfy LoadFromLocal. localTime is
    /// stamped with IsAutoDirty off.
    /// </summary>
    public void SaveToLocal()
    {
        if (data == null)
        {
            UnityEngine.Debug.LogWarning("Storage save to local failed. data NOT initialized.");
            return;
        }

        data.upload.IsAutoDirty = false;
        data.upload.localTime = NewTimeUtils.GetLocalStableTime();
        data.upload.IsAutoDirty = true;

        string jsonStorage = data.ToJson();
        string key = StorageManager.GetStorageKey();

        // save to EasyArchive
        EasyArchive.Save(key, jsonStorage, true);

        // save to player prefs
        LocalStorage.SetGlobalString(key, jsonStorage);
    }

    /// <summary>
    /// Exceptions from parsing reach LoadFromLocal. firstPlay is reset to 0 with the section's
    /// dirty tracking off, so the reset is not flagged as a change.
    /// </summary>
    private void LoadJson(string json)
    {
        JSONNode jnode = JSON.Parse(json);
        data = Storage.Parse(jnode);
        data.global.IsDirtyActive = false;
        data.global.firstPlay = 0;
        data.global.IsDirtyActive = true;
    }

    public void RefreshDeviceData()
    {
        StorageDevice device = data.device;

        // Each value is compared before it is assigned, because any assignment raises that field's
        // dirty flag, even with an equal value.
        if (device.mem != DeviceHelper.GetTotalMemory())
        {
            device.mem = DeviceHelper.GetTotalMemory();
        }
        if (device.model != DeviceHelper.GetDeviceModel())
        {
            device.model = DeviceHelper.GetDeviceModel();
        }
        if (device.locale != LanguageManager.Instance.CurrentLanguageName())
        {
            device.locale = LanguageManager.Instance.CurrentLanguageName();
        }
        if (device.origlocale != LanguageManager.Instance.CurrentLanguageName ())
        {
            device.origlocale = LanguageManager.Instance.CurrentLanguageName ();
        }
        if (device.deviceType != DeviceHelper.GetDeviceType())
        {
            device.deviceType = DeviceHelper.GetDeviceType();
        }
        if (device.nativeV != DeviceHelper.GetAppVersion())
        {
            device.nativeV = DeviceHelper.GetAppVersion();
        }
        // -1 is StorageDevice's unset default, so the iPad check is stored only once, unless a
        // later load brings -1 back.
        if (device.ispad == -1)
        {
            device.ispad = DeviceHelper.IsiPad() ? 1: 0;
        }

        //refresh basic
        StorageBasic basic = data.basic;
        if (basic.deviceId != DeviceHelper.GetOpenUDID())
        {
            basic.deviceId = DeviceHelper.GetOpenUDID();
        }
    }

    public StorageMergeResult MergeStorage(Storage remoteData, Storage localStorage)
    {
        if (remoteData == null ||
            remoteData.versionMap == null)
        {
            DebugUtil.Log("profile remoteData is null, use local storage data");
            return StorageMergeResult.UseLocal;
        }

        {
            int localPlayerId = localStorage.basic.playerId;
            int remotePlayerId = remoteData.basic.playerId;
            //not same account with link opendUDID, use remote storage
            if (localPlayerId != remotePlayerId && remotePlayerId > 0)
            {
                DebugUtil.Log("login in an other account");
                return StorageMergeResult.UseServer;
            }
        }

        return localStorage.versionMap.GetMergeResult(remoteData.versionMap);
    }

    /// <summary>
    /// Wraps the text as {"storage":&lt;text&gt;} without escaping or checking it; "{}" becomes
    /// {"storage":{}}.
    /// </summary>
    public string GetStorageString(string storageString)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{");
        sb.Append("\"");
        sb.Append("storage");
        sb.Append("\":");
        sb.Append(storageString);
        sb.Append("}");

        return sb.ToString();
    }

    /// <summary>
    /// Lowers newBee by the wall-clock seconds since newBeeDec, then moves newBeeDec to now.
    /// Example: newBee 3600, newBeeDec 1000, now 1600 gives newBee 3000 and newBeeDec 1600. The
    /// result never drops below 0. Returns false only when now is earlier than newBeeDec.
    /// </summary>
    public bool RefreshNeeBee()
    {
        bool bSuc = true;
        if (data.global.newBee > 0)
        {
            long now = Utils.TotalSeconds();
            if (now >= data.global.newBeeDec)
            {
                data.global.newBee -= now - data.global.newBeeDec;
                data.global.newBeeDec = now;

                if (data.global.newBee < 0)
                {
                    data.global.newBee = 0;
                }
            }
            else
            {
                //time has been changed
                bSuc = false;
            }
        }
        return bSuc;
    }

    /// <summary>
    /// True only if the refresh succeeded and some newBee time is left.
    /// </summary>
    public bool IsNewBee()
    {
        if (!RefreshNeeBee())
        {
            return false;
        }

        if (data.global.newBee <= 0)
        {
            return false;
        }

        return true;
    }

    public bool IsPurchaged()
    {
        if (data.currency.tp <= 0)
        {
            return false;
        }

        return true;
    }

    public bool InterstitialAdsRemoved()
    {
        return data.ad.rm == 1;
    }

    public void ResetInterstitalAdCount()
    {
        // Setting the list to null clears all counts; AddAdCount treats null as an empty list.
        data.ad.adCount = null;
    }

    public void ResetRewardAdCount()
    {
        data.ad.rewardCount = null;
    }

    public void AddInterstitalAdCount(int place)
    {
        data.ad.adCount = AddAdCount(data.ad.adCount, place);
        // The section is marked dirty explicitly, because raising an existing entry's count never
        // assigns the list.
        data.ad.IsDirty = true;
    }

    public void AddRewardAdCount(int place)
    {
        data.ad.rewardCount = AddAdCount(data.ad.rewardCount, place);
        data.ad.IsDirty = true;
    }

    /// <summary>
    /// Raises the first entry whose id equals place. If none matches, it builds a new list with the
    /// old entries plus a first-created entry with time 1. Example: null with place 3 gives [{id 3,
    /// time 1}]; a second call gives time 2.
    /// </summary>
    private List<StorageAdItem> AddAdCount(List<StorageAdItem> storageItems, int place)
    {
        StorageAdItem findAdItem = null;
        if (storageItems != null)
        {
            for (int i = 0; i < storageItems.Count; i++)
            {
                if (storageItems[i].id == place)
                {
                    findAdItem = storageItems[i];
                    break;
                }
            }
        }

        if (findAdItem == null)
        {
            findAdItem = new StorageAdItem(true) { id = place, time = 1 };
            List<StorageAdItem> newStorageItems = new List<StorageAdItem>();
            if (storageItems != null)
            {
                newStorageItems.AddRange(storageItems);
            }
            newStorageItems.Add(findAdItem);
            storageItems = newStorageItems;
        }
        else
        {
            findAdItem.time++;
        }
        return storageItems;
    }
}

//external
public class StorageType<T>
{
    public bool isDirty = false;
    public T _v = default(T);
    /// <summary>
    /// Assigning through v sets isDirty; writing _v directly does not, and nothing in this class
    /// clears the flag.
    /// </summary>
    public T v
    {
        get
        {
            return _v;
        }
        set
        {
            isDirty = true;
            _v = value;
        }
    }
}
