/*
 * Runs the referral activity. Init sends any stored referrer code that has no server result yet,
 * parses the stage-to-reward table from the activity args JSON, and starts fetching claimable
 * rewards when the player has a share code. Once the referrer code has been accepted, each check
 * reports to the server every stage matched by the newest level that storage does not yet list.
 * Checks run at Init and on every LevelSuccessEvent until Release unsubscribes. Red point state
 * comes from a locally stored phase and an opened flag, both updated in TableSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityReferral : MainTableActivity, IEventHandler<LevelSuccessEvent>
{
    private int _localRedPointNewPhase;

    [Serializable]
    public class StageRewardData
    {
        public int id; //Stage id;
        public int levelId; //Stage所在的关卡Id
        public int rewardId;
    }

    private List<StageRewardData> _stageRewardDatas;
    /// <summary>
    /// Null until the GetRewardList response arrives; ReferralGetStageRewardController sorts and
    /// trims this same list object.
    /// </summary>
    private List<ReferralRewardData> _rewardDatas;
    private readonly string RedPointPhaseKey = "__ReferralRedPtPhase__"; //Redpoint phase 存储key

    public ActivityReferral(EnumActivityType type, TableActivity activityData)
        : base(type, activityData)
    {
    }

    public List<StageRewardData> StageRewardDatas
    {
        get { return _stageRewardDatas; }
    }

    public List<ReferralRewardData> RewardDatas
    {
        get { return _rewardDatas; }
    }

    public override void Init()
    {
        base.Init();
        
        InitReferrerCode();
        // Must run before CheckNeedSendFinishTarget below, which maps the newest level to stage
        // ids through these pairs.
        InitStageRewardPairs();
        GetRewardList();

        EventManager.Instance.Subscribe<LevelSuccessEvent>(this);
        
        CheckNeedSendFinishTarget(); //首次
        //redpoint初始化
        _localRedPointNewPhase = LocalStorage.GetGlobalInt(RedPointPhaseKey, 0);
    }

    private void InitStageRewardPairs()
    {
        if (!string.IsNullOrEmpty(m_ActivityData.args))
        {
            _stageRewardDatas = JsonHelper.FromListJson<StageRewardData>(m_ActivityData.args);
        }
    }

    private void InitReferrerCode()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral;
        // A sendStatus of -1 means no server result yet; a network failure leaves it at -1, so the
        // code is sent again on the next Init.
        if (!string.IsNullOrEmpty(storage.oCode) && storage.sendStatus == -1) //有referrerCode，且没有成功发送过
        {
            SendReferrerCode(storage.oCode);
        }
    }

    private void SendReferrerCode(string referrerCode)
    {
        var request = new C2SSendReferrerCode
        {
            code = referrerCode
        };
        Singleton<NetworkManager>.Instance.Send(request,
            (obj, response) =>
            {
                // Storing 1 enables stage reporting in CheckNeedSendFinishTarget; the 0 stored for
                // any other errno stops both resending and stage reporting.
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    Debug.LogWarningFormat("QA-referral: SendReferrerCode success");
                    SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sendStatus = 1;
                }
                else
                {
                    Debug.LogWarningFormat("QA-referral: SendReferrerCode success, but the code must be wrong.");
                    SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sendStatus = 0;
                }
            }, (arg1, arg2) =>
            {
                Debug.LogWarningFormat("QA-referral: SendReferrerCode: error. errno = {0}, msg = {1}", arg1, arg2);
            });
    }

    private void CheckNeedSendFinishTarget()
    {
        //没有被邀请过或不用发送状态(没有创建活跃用户返回是已发送状态)都不需要通知后台，后台计算都是会触发的
        if (SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sendStatus != 1)
            return;
        var levelData = Singleton<MainDataManager>.Instance.GetNewestLevel(true);
        if (levelData == null)
            return;
        var stageList = GetStageIdsByLevelData(levelData);
        if(stageList == null || stageList.Count == 0)
            return;

        var sentList = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.stageIds;
        // Example: matched stage ids [1, 2, 3] with [2] already stored send 3 and then 1, because
        // the loop walks backward.
        for (int i = stageList.Count - 1; i >= 0; i--)
        {
            bool isSent = false;
            for (int j = 0; j < sentList.Count; j++)
            {
                if (sentList[j] == stageList[i])
                {
                    isSent = true;
                    break;
                }
            }

            if (!isSent)
            {
                SendFinishTarget(stageList[i]);
            }
        }
    }

    private void SendFinishTarget(int stageId)
    {
        var request = new C2SReferralFinishTarget
        {
            stageId = stageId
        };
        Singleton<NetworkManager>.Instance.Send(request,
            (obj, response) =>
            {
                if (obj.errno != Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    Debug.LogWarningFormat("QA-referral: SendFinishTarget: errno = {0}, stageId: {1}", obj.errno, stageId);
                    return;
                }
                // A stage is recorded only here, on success, so a failed or errored send leaves it
                // to be sent again on the next check.
                var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral;
                storage.stageIds.Add(stageId);
                storage.stageIds = storage.stageIds;
            }, (arg1, arg2) =>
            {
                Debug.LogWarningFormat("QA-referral: SendFinishTarget: error. errno = {0}, msg = {1}, stageId: {2}", arg1,
                    arg2, stageId);
            });
    }

    private void GetRewardList()
    {
        // Only players with a share code fetch rewards, which is the same test CanShow uses.
        if (string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sCode))
            return;
        var request = new C2SGetReferralRewardList
        {
        };
        Singleton<NetworkManager>.Instance.Send(request,
            (obj, response) =>
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    // A response of a type other than S2CGetReferralRewardList leaves _rewardDatas
                    // unchanged.
                    var protocol = obj as S2CGetReferralRewardList;
                    if (protocol != null)
                        _rewardDatas = protocol.data.rewards;
                }
            }, (arg1, arg2) =>
            {
                Debug.LogWarningFormat("QA-referral: GetRewardList: error. errno = {0}, msg = {1}", arg1, arg2);
            });
    }

    /// <summary>
    /// False until the fetch stores a non-empty list, and false again once the claim popup has
    /// removed every entry.
    /// </summary>
    public bool CanShowReward()
    {
        return _rewardDatas != null && _rewardDatas.Count > 0;
    }
    
    public override bool CanShow()
    {
        return !string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().activity.referral.sCode);
    }

    public override RedPointData GetRedPointData()
    {
        // Example: a table phase of 2 over a stored phase of 1 gives New; after TableSelect stores
        // 2 and sets the opened flag to 1, this returns null.
        if(_localRedPointNewPhase < m_ActivityData.redPointPhase)
            return new RedPointData()
            {
                Type = RedPointType.New,
            };

        if (LocalStorage.GetGlobalInt(LocalStorageKey.ActivityReferralOpened) == 0)
        {
            return new RedPointData()
            {
                Type = RedPointType.Point,
            };
        }

        return null;
    }

    public override void TableSelect()
    {
        LocalStorage.SetGlobalInt(LocalStorageKey.ActivityReferralOpened, 1);
        if (_localRedPointNewPhase < m_ActivityData.redPointPhase)
        {
            LocalStorage.SetGlobalInt(RedPointPhaseKey, m_ActivityData.redPointPhase);
            _localRedPointNewPhase = m_ActivityData.redPointPhase;
        }

        // Runs after both stored values change, so the red point refresh it requests comes after
        // the New and Point conditions are cleared.
        base.TableSelect();
    }

    public override void LoadSubController(Action<ActivityMainSubController> onLoaded)
    {
        // Unlike the base, which passes null, the callback here gets the loaded prefab's
        // controller once loading finishes.
        ResourceManager.LoadUI("event_center/Prefabs/invite_friend", (obj =>
        {
            onLoaded(obj.GetComponent<ActivityReferralController>());
        }));
    }
    
    public StageRewardData GetStageRewardDataByStageId(int stageId)
    {
        // Returns the first entry with the id, or null when none matches or the args were never
        // parsed.
        if (_stageRewardDatas != null)
            foreach (var stageRewardData in _stageRewardDatas)
            {
                if (stageRewardData.id == stageId)
                    return stageRewardData;
            }

        return null;
    }

    private List<int> GetStageIdsByLevelData(WorldLevelData levelData)
    {
        var ret = new List<int>();
        if (_stageRewardDatas == null)
            return ret;
        foreach (var stageRewardData in _stageRewardDatas)
        {
            // Keeps entries for which CompareLevel against their levelId returns zero or less;
            // with no parsed args the result is empty, never null.
            if(levelData.CompareLevel(stageRewardData.levelId) <= 0)
                ret.Add(stageRewardData.id);
        }

        return ret;
    }

    public override void Release()
    {
        base.Release();
        EventManager.Instance.Unsubscribe<LevelSuccessEvent>(this);
    }

    public void OnNotify(LevelSuccessEvent message)
    {
        CheckNeedSendFinishTarget();
    }
}
