/*
 * Keeps the player's active buffs as a chain of IPlayerBuff decorators ending in a BasePlayerBuff,
 * with the newest node at the head, and queries go to the head. The persistent list of StorageBuff
 * entries in currency storage is the source of truth: Init rebuilds the chain from the entries
 * active now, and AddBuff updates the storage and the chain together. Props 20–22 become unique
 * buffs of types 2–4 when GameUtils.IsPropsValid allows it. Otherwise they are kept as stored
 * props until TryToActivateStoredProps converts them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 管理玩家的buff
/// </summary>
public class PlayerBuffManager : Singleton<PlayerBuffManager> {

    /// <summary>
    /// 当前玩家的buff，链表结构组合
    /// </summary>
    protected IPlayerBuff playerBuff = new BasePlayerBuff();

    /// <summary>
    /// 初始化buff管理器，根据本地数据重建buff链表
    /// </summary>
    public void Init() {
        // Resetting the head first means a repeated Init rebuilds the chain instead of stacking
        // duplicate nodes.
        playerBuff = new BasePlayerBuff();
        StorageCurrency c = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (c != null && c.buffs != null) {
            int curTime = NewTimeUtils.GetLocalStableTime();
            for (int i = 0; i < c.buffs.Count; i++) {
                StorageBuff s = c.buffs[i];
                // An entry is active while s <= now < s + d, so s=100, d=50 is active for times
                // 100 through 149. Expired or future entries stay in storage but get no node.
                if (s.s <= curTime && (s.s + s.d) > curTime) {
                    PeriodPlayerBuff buff = Build(s);
                    // Each new node wraps the current head, so later list entries end up
                    // outermost.
                    buff.decorater = playerBuff;
                    playerBuff = buff;
                }
            }
        }
    }

    /// <summary>
    /// 获取游戏体力消耗量
    /// </summary>
    /// <returns></returns>
    public int GetEnergyCost() {
        return playerBuff.GetEnergyCost();
    }

    public int GetBuffEndTime (int buffType) {
        return playerBuff.GetBuffEndTime(buffType);
    }

    /// <summary>
    /// 尝试增加一个buff
    /// </summary>
    /// <param name="buffType">buff类型</param>
    /// <param name="duration">持续时间</param>
    /// <param name="isUnique">同一类型buff是否唯一</param>
    public void AddBuff(int buffType, int duration, bool isUnique = false) {
        // Does nothing when currency storage is null, and creates the buff list on first use.
        StorageCurrency c = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (c != null)
        {
            if (c.buffs == null)
            {
                c.buffs = new List<StorageBuff>();
            }

            StorageBuff buffData = null;
            // 如果唯一，必须修改先前的，对于剩余时间直接叠加
            if (isUnique)
            {
                // Only unique adds reuse an entry, and Find returns the first stored entry of that
                // type.
                buffData = c.buffs.Find((StorageBuff item) =>
                {
                    return item.t == buffType;
                });

                if (buffData != null)
                {
                    int cur = NewTimeUtils.GetLocalStableTime();
                    // 当前计算需要的是过期时间，如果当前时间过了过期时间，则直接使用当前时间
                    if (cur >= (buffData.s + buffData.d))
                    {
                        // An expired entry is restarted at now with zero duration, so the added
                        // duration counts from now. With s=100, d=50, now=200 and 30 added, the
                        // result is s=200, d=30, ending at 230. An unexpired entry at now=120 just
                        // becomes d=80, ending at 180.
                        buffData.s = cur;
                        buffData.d = 0;
                    }
                }
            }

            // 没有则添加
            if (buffData == null)
            {
                // New entries start at the current stable time with the full duration.
                buffData = new StorageBuff(true)
                {
                    t = buffType,
                    d = duration,
                    s = NewTimeUtils.GetLocalStableTime()
                };

                c.buffs.Add(buffData);

                PeriodPlayerBuff buff = Build(buffData);
                buff.decorater = playerBuff;
                playerBuff = buff;
            }
            // 更新buff数据
            else
            {
                // 正常的更新
                buffData.d += duration;

                // When the existing chain does not accept the updated entry, a fresh node is built
                // from it and pushed on the head.
                if (!playerBuff.UpdateUnique(buffData))
                {
                    // 没有更新成功，创建一个新的
                    PeriodPlayerBuff buff = Build(buffData);
                    buff.decorater = playerBuff;
                    playerBuff = buff;
                }
            }
        }
    }

    /// <summary>
    /// A valid prop is turned straight into a buff. Otherwise its count is added to the stored prop
    /// entry, which is created when missing. A non-empty reason also writes an item-change log, but
    /// only when the props table knows the id.
    /// </summary>
    public void AddOrSaveProp(int propId, int num, string reason = "")
    {
        if (GameUtils.IsPropsValid(propId))
        {
            AddBuffByProp(propId, num);
        }
        else
        {
            // 先增加到本地存储
            List<StorageProps> propList = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop;
            StorageProps propData = propList.Find((StorageProps sp) => { return sp.i == propId; });
            if (propData != null)
            {
                propData.n += num;
            }
            else
            {
                propData = new StorageProps(true) { i = propId, n = num };
                propList.Add(propData);
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop = propList;
            }
        }

        if (!string.IsNullOrEmpty(reason))
        {
            var propInfo = TableManager.GetPropsByID(propId);
            if (propInfo != null)
                Singleton<LogMan>.Instance.ItemChangeRecord(propInfo.logName,
                    num,
                    reason,
                    propId.ToString(),
                    num,
                    "");
        }
    }

    /// <summary>
    /// 尝试激活保存在本地的道具
    /// </summary>
    public void TryToActivateStoredProps()
    {
        // 将当前存储的无限体力，甩个k币，倍数体力激活
        List<StorageProps> propList = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop;
        // Only ids 20, 21 and 22 with a positive count that are now valid get converted. The whole
        // count becomes buff duration and the stored count is set to 0, so a prop cannot be
        // activated twice.
        for (int i = 0; i < propList.Count; i++)
        {
            // 无限体力，甩个k币，倍数体力
            if (propList[i].i == 20 || propList[i].i == 21 || propList[i].i == 22)
            {
                if (propList[i].n > 0 && GameUtils.IsPropsValid(propList[i].i)) {
                    AddBuffByProp(propList[i].i, propList[i].n);
                    propList[i].n = 0;
                    SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop = propList;
                }
            }
        }
    }

    /// <summary>
    /// buff道具，根据道具id产生buff
    /// 目前20，21，22都是buff，缺少对应数据，都是固定值，是特殊情况，没有花时间拔出来插入到表
    /// </summary>
    /// <param name="propId">太具id</param>
    /// <param name="num">道具倍数</param>
    protected void AddBuffByProp(int propId, int num) {
        // num is used directly as the buff duration. The mapping is 20→2, 21→3 and 22→4, all as
        // unique buffs, and any other id is ignored.
        switch (propId)
        {
            // 无限体力
            case 20:
                AddBuff(2, num, true);
                break;
            // 美女帅哥
            case 21:
                AddBuff(3, num, true);
                break;
            // 双倍体力
            case 22:
                AddBuff(4, num, true);
                break;
        }
    }

    /// <summary>
    /// 按数据结构创建buff对象
    /// </summary>
    /// <param name="buffData"></param>
    /// <returns></returns>
    protected static PeriodPlayerBuff Build(StorageBuff buffData) {
        // Type 1 gets the EnergyCostMinusBuff node and every other type a plain PeriodPlayerBuff.
        // Each node copies the entry's type, start and duration.
        PeriodPlayerBuff buff = null;
        if (buffData.t == 1) {
            buff = new EnergyCostMinusBuff() {
                buffType = buffData.t,
                beginTime = buffData.s,
                duration = buffData.d
            };
        } else {
            buff = new PeriodPlayerBuff() {
                buffType = buffData.t,
                beginTime = buffData.s,
                duration = buffData.d
            };
        }
        return buff;
    }

    public void Test() {

    }
}
