/*
 * Anchors one rounds entry on the world map and keeps a pooled WorldKeyController under it only
 * while the rounds needs showing. The rounds state is derived on every call: locked until the
 * first level of its region is open by key, done once the map's stored stage reaches the rounds
 * id, and otherwise in progress. Show, Appear and ReceiveKey go through LoadResource or
 * ForceRefresh, which take a controller from WorldPool on demand; Recycle hands it back.
 */
using UnityEngine;

public class WorldKeyRoot : WorldRoot
{
    protected TableRounds data;

    public WorldKeyController Controller { get; set; }

    //得到关卡状态
    private RoundsState GetRoundsState()
    {
        RoundsState state = RoundsState.Locked;
        if (data == null)
            return state;
        //本关卡是否已解锁
        var mapData = Singleton<MainDataManager>.Instance.GetMapDataById(this.data.mapId);
        //是否解锁当前地图的Shard 
        if (!Singleton<MainDataManager>.Instance.IsLevelOpenByKey(this.data.levelRegion.min))
        {
            state = RoundsState.Locked;
            return state;
        }

        // Example: with a stored stage of 12, rounds 12 and below count as done and rounds 13 as
        // still in progress.
        var curHasGetLevel = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(data.mapId, true).stage;
        if (curHasGetLevel >= data.id)
            state = RoundsState.Done;   // 领到Key
        else
            state = RoundsState.Doing;   // 上锁中

        return state;
    }

    public void Init(TableRounds data)
    {
        this.data = data;
        if (this.Controller != null)
        {
            //初始化关卡信息
            this.Controller.Init(data, null);
        }
    }

    /// <summary>
    /// 判断是否包含该关卡
    /// </summary>
    public bool HasLevel(int levelId)
    {
        if (data == null)
            return false;

        // Both region bounds are inclusive.
        if (levelId >= data.levelRegion.min && levelId <= data.levelRegion.max)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 判断是是指定关卡
    /// </summary>
    /// <param name="roundsId"></param>
    /// <returns></returns>
    public bool IsRounds(int roundsId)
    {
        if (data == null)
            return false;
        return data.id == roundsId;
    }

    /// <summary>
    /// 回收
    /// </summary>
    public override void Recycle()
    {
        if (this.Controller != null)
        {
            Singleton<WorldPool>.Instance.Recycle(this.Controller);
            this.Controller = null;
        }
    }

    public override void Show()
    {
        if (data == null)
            return;

        var state = GetRoundsState();
        if (state != RoundsState.Locked)
        {
            LoadResource(state, null);
        }
    }

    public void Appear(System.Action callback)
    {
        // The callback waits until the controller exists, so a freshly pooled one is initialised
        // before its appear step. With no controller the callback still fires.
        System.Action cb = () =>
        {
            if (this.Controller)
            {
                this.Controller.Appear(callback);
            }
            else if (callback != null)
            {
                callback();
            }
        };

        // Passing the in-progress state makes LoadResource create a controller even when the
        // stored stage already marks the rounds done.
        this.LoadResource(RoundsState.Doing, cb);
    }

    public void ForceRefresh(System.Action callback)
    {
        if (this.Controller != null)
        {
            this.Controller.Init(this.data, callback);
        }
        else
        {
            if (callback != null) 
                callback();
        }
    }

    public void ReceiveKey()
    {
        // The controller is initialised again before the hit plays.
        ForceRefresh(null);
        if (this.Controller)
        {
            this.Controller.PlayHit();
        }
    }

    private void LoadResource(RoundsState state, System.Action callback)
    {
        // A done rounds needs no controller: the callback runs at once, and an existing controller
        // is only hidden, not returned to the pool.
        if (state == RoundsState.Done)
        {
            if (callback != null)
                callback();

            if (this.Controller)
            {
                this.Controller.gameObject.SetActive(false);
            }
            return;
        }

        if (this.Controller)
        {
            if (callback != null)
                callback();
            return;
        }

        Singleton<WorldPool>.Instance.Create((item) =>
            {
                // Creation can finish after another request has already set a controller; the
                // extra item then goes back to the pool, so only one controller sits under this
                // root.
                if (this.Controller != null)
                {
                    Singleton<WorldPool>.Instance.Recycle(item);
                    return;
                }
                this.Controller = item;
                this.Controller.transform.SetParent(this.transform);
                this.Controller.transform.Reset();
                //初始化关卡信息
                this.Controller.Init(this.data, callback);
            });
    }

    private enum RoundsState
    {
        Locked = 0, //锁住的
        Doing,      //正在通关领取钥匙
        Done        //各类已完成
    }
}
