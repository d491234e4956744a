/*
 * Keeps every prop id's quantity behind one switch per operation: get, set, add and spend. Each of
 * those methods first requires a row in the props table, then picks a branch by id. Diamonds,
 * coins and energy are handled by their own singleton managers. The coupon balance and every
 * unlisted id are stored directly in the persisted currency block, and outfit and buff ids go to
 * avatar and buff code. Generic and coupon changes raise a CurrencyChangedEvent and, when a reason
 * is given, write an item-change log with the new balance. MergeCurrency settles pending coins and
 * diamonds, then asks the energy manager to fit energy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes prop ids to the coin, diamond, energy and coupon managers, or to the generic prop list.
/// Ids with no TableProps row are ignored.
/// </summary>
public class CurrencyManager : Singleton<CurrencyManager>
{
    /// <summary>
    /// Returns the stored quantity, or 0 when the id has no table row. Ids without their own case
    /// here, such as ENERGY_UNLIMIT, CLOSET, HAIR and the buff ids, fall to the generic list
    /// lookup.
    /// </summary>
    public int GetPropsCount(int id)
    {
        TableProps props = TableManager.GetPropsByID(id);
        if (props == null)
        {
            return 0;
        }

        int count = 0;
        switch (id)
        {
            case PropsID.DIAMOND:
                count = Singleton<DiamondManager>.Instance.GetDiamond();
                break;
            case PropsID.COIN:
                count = Singleton<CoinManager>.Instance.GetCoin();
                break;
            case PropsID.ENERGY:
                count = Singleton<EnergyManager>.Instance.GetEnergy();
                break;
            case PropsID.VIP_COUPON:
                count = GetCoupon();
                break;
            default:
                // Generic props are stored as (i = id, n = count). A missing entry counts as 0.
                StorageProps sp = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop.Find(p => p.i == id);
                count = sp == null ? 0 : sp.n;
                break;
        }

        return count;
    }

    /// <summary>
    /// Skips the table check and returns the raw list entry, or null when no entry has that id.
    /// This class keeps the diamond, coin, energy and coupon balances in sc.sc, not in this list.
    /// </summary>
    public StorageProps GetProps(int id)
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop.Find(p => p.i == id);
    }

    /// <summary>
    /// Sets absolute values. For outfit and buff ids, num is an item id or a duration instead.
    /// </summary>
    public void SetProps(int id, int num)
    {
        TableProps props = TableManager.GetPropsByID(id);
        if (props == null)
        {
            return;
        }

        // The fixed balances live under sc.sc, while generic props live in the sc.prop list.
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        switch (id)
        {
            case PropsID.DIAMOND:
                // The diamond, coin, energy and coupon branches overwrite the stored field
                // directly, with no change event and no log.
                sc.sc.d = num;
                break;
            case PropsID.COIN:
                sc.sc.c = num;
                break;
            case PropsID.ENERGY:
                sc.sc.e = num;
                break;
            case PropsID.ENERGY_UNLIMIT:
                // Unlike the sc.* branches, this restarts the unlimited period from now and raises
                // the state event.
                Singleton<EnergyManager>.Instance.SetEnergyUnlimit(num);
                break;
            case PropsID.VIP_COUPON:
                sc.sc.coupon = num;
                break;
            case PropsID.CLOSET:
                // Here num is an avatar id. An id with no avatar row is ignored. The HAIR case
                // below passes true to AddNewClothes.
                TableAvatar avatar1 = TableManager.GetAvatarByID(num);
                if (avatar1 != null)
                {
                    GameUtils.AddNewClothes(avatar1);
                }
                break;
            case PropsID.HAIR:
                TableAvatar avatar2 = TableManager.GetAvatarByID(num);
                if (avatar2 != null)
                {
                    GameUtils.AddNewClothes(avatar2, true);
                }
                break;
            case PropsID.CLOSET_TIME_BUFF:
                // For CLOSET_TIME_BUFF, num is a duration handed to buff type 1. This is the same
                // buff type that the timestamp case below feeds.
                Singleton<PlayerBuffManager>.Instance.AddBuff(1, num);
                break;
            case PropsID.BUFF_ADD_SPEED_TIMELIMIT:
            {
                long tsecond = GameUtils.GetServerTimeInSecond();
                if (tsecond > 0)
                {
                    // num is an absolute server timestamp in seconds. Only the time left is
                    // granted, e.g. 1000 - 940 = 60 s. An expired or unknown time grants nothing.
                    int t = (int)(num - tsecond);
                    if (t > 0)
                    {
                        Singleton<PlayerBuffManager>.Instance.AddBuff(1, t);
                    }
                }
                break;
            }
            case PropsID.ADD_COIN_TIME_BUFF:
            case PropsID.ADD_LEVEL_SPEED_TIME_BUFF:
            case PropsID.ADD_ENERGY:
                // These three ids are passed to the buff manager under their own prop id, with num
                // unchanged.
                Singleton<PlayerBuffManager>.Instance.AddOrSaveProp(id, num);
                break;
            default:
                List<StorageProps> propsList = sc.prop;
                // Replaces the quantity of an existing entry, or appends a new one. For example, n
                // = 3 with num = 7 gives 7, not 10.
                StorageProps sp = propsList.Find(p => p.i == id);
                if (sp != null)
                {
                    sp.n = num;
                }
                else
                {
                    sp = new StorageProps(true)
                    {
                        i = id,
                        n = num,
                    };
                    propsList.Add(sp);
                    // Writes the list back to the stored currency after the new entry is added.
                    SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop = propsList;
                }

                // The event is raised on both the update and the append path. SetProps writes no
                // log.
                EventManager.Instance.Trigger<CurrencyChangedEvent>()
                .Data(CurrencyChangedEvent.CurrencyType.Props)
                .Trigger();
                break;
        }
    }

    /// <summary>
    /// Only positive deltas are accepted. Returns the outfit callback for closet and hair ids,
    /// otherwise null.
    /// </summary>
    public System.Action IncProps(int id, int delta, string reason = "", bool needDelay = false, string param = "-1")
    {
        // Stays null unless a CLOSET or HAIR branch finds an avatar row.
        System.Action callback = null;
        TableProps props = TableManager.GetPropsByID(id);
        // Zero and negative deltas return at once, so this method can never lower a balance;
        // DecProps does that.
        if (props == null ||
            delta <= 0)
        {
            return callback;
        }
        switch (id)
        {
            case PropsID.DIAMOND:
                // needDelay and param reach only the diamond and coin managers. Energy gets delta
                // and reason, and AddCoupon is called with its default delay and param.
                Singleton<DiamondManager>.Instance.AddDiamond(delta, reason, needDelay, param);
                break;
            case PropsID.COIN:
                Singleton<CoinManager>.Instance.AddCoin(delta, reason, needDelay, param);
                break;
            case PropsID.ENERGY:
                Singleton<EnergyManager>.Instance.AddEnergy(delta, reason);
                break;
            case PropsID.ENERGY_UNLIMIT:
                // Adds unlimited-energy time through AddEnergyUnlimit, whereas SetProps calls
                // SetEnergyUnlimit.
                Singleton<EnergyManager>.Instance.AddEnergyUnlimit(delta, reason);
                break;
            case PropsID.VIP_COUPON:
                AddCoupon(delta, reason);
                break;
            case PropsID.CLOSET:
                // For outfit ids the delta is the avatar id, not a quantity.
                TableAvatar avatar1 = TableManager.GetAvatarByID(delta);
                if (avatar1 != null)
                {
                    // The callback from AddNewClothes is handed back to the caller rather than run
                    // here.
                    callback = GameUtils.AddNewClothes(avatar1);
                }
                break;
            case PropsID.HAIR:
                TableAvatar avatar2 = TableManager.GetAvatarByID(delta);
                if (avatar2 != null)
                {
                    callback = GameUtils.AddNewClothes(avatar2, true);
                }
                break;
            case PropsID.CLOSET_TIME_BUFF:
                // Here delta is a duration, not a timestamp.
                Singleton<PlayerBuffManager>.Instance.AddBuff(1, delta);
                break;
            case PropsID.BUFF_ADD_SPEED_TIMELIMIT: 
            {
                long tsecond = GameUtils.GetServerTimeInSecond();
                if (tsecond > 0)
                {
                    // The delta is an absolute expiry timestamp, treated the same way as in
                    // SetProps.
                    int t = (int)(delta - tsecond);
                    if (t > 0)
                    {
                        Singleton<PlayerBuffManager>.Instance.AddBuff(1, t);
                    }
                }
                break;
            }
            case PropsID.ADD_COIN_TIME_BUFF:
            case PropsID.ADD_LEVEL_SPEED_TIME_BUFF:
            case PropsID.ADD_ENERGY:
                // Unlike SetProps, the reason is forwarded to the buff manager.
                Singleton<PlayerBuffManager>.Instance.AddOrSaveProp(id, delta, reason);
                break;
            default:
                {
                    List<StorageProps> propsList = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop;
                    StorageProps sp = propsList.Find(p => p.i == id);
                    if (sp != null)
                    {
                        // Example: an entry with n = 3 and delta 2 becomes 5. A new entry starts
                        // at delta.
                        sp.n += delta;
                    }
                    else
                    {
                        sp = new StorageProps(true)
                        {
                            i = id,
                            n = delta,
                        };
                        propsList.Add(sp);
                        SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop = propsList;
                    }

                    EventManager.Instance.Trigger<CurrencyChangedEvent>()
                    .Data(CurrencyChangedEvent.CurrencyType.Props)
                    .Trigger();
                    if (!string.IsNullOrEmpty(reason))
                    {
                        string logId;
                        TableProps p = TableManager.GetPropsByID(id);
                        // The table's logName is the log id, with the numeric id text as the
                        // fallback.
                        logId = p != null ? p.logName : id.ToString();
                        // The "-1" default is replaced with the prop id in the log.
                        if (param == "-1")
                        {
                            // Changing the parameter affects only this call's log record.
                            param = id.ToString();
                        }
                        // Logs the positive delta and the balance after the change, sp.n.
                        Singleton<LogMan>.Instance.ItemChangeRecord(logId, delta, reason, param, sp.n, "");
                    }
                    break;
                }
        }
        return callback;
    }

    /// <summary>
    /// Returns the stored entry only for generic props, otherwise null. The sub-manager's success
    /// or failure is not reported back.
    /// </summary>
    public StorageProps DecProps(int id, int delta, string reason = "", string param = "-1")
    {
        // There is no delta check here, so each branch receives delta exactly as given.
        TableProps props = TableManager.GetPropsByID(id);
        if (props == null)
        {
            return null;
        }

        // Assigned only in the default branch, so every named currency returns null.
        StorageProps sp = null;
        switch (id)
        {
            case PropsID.DIAMOND:
                Singleton<DiamondManager>.Instance.CostDiamond(delta, reason, param: param);
                break;
            case PropsID.COIN:
                Singleton<CoinManager>.Instance.CostCoin(delta, reason, param: param);
                break;
            case PropsID.ENERGY:
                Singleton<EnergyManager>.Instance.DecEnergy(delta, reason);
                break;
            case PropsID.VIP_COUPON:
                // CostCoupon refuses the whole cost when the balance is short, unlike the generic
                // floor below.
                CostCoupon(delta, reason);
                break;
            default:
                List<StorageProps> propsList = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.prop;
                StorageProps findProp = propsList.Find(p => p.i == id);
                // If no entry has this id, nothing changes and the method returns null.
                if (delta > 0 && findProp != null)
                {
                    // Generic props floor at 0, so an over-cost removes what is left. A delta of 0
                    // or below changes nothing.
                    findProp.n = Mathf.Max(findProp.n - delta, 0);
                    EventManager.Instance.Trigger<CurrencyChangedEvent>()
                    .Data(CurrencyChangedEvent.CurrencyType.Props)
                    .Trigger();
                    if (!string.IsNullOrEmpty(reason))
                    {
                        string logId;
                        TableProps p = TableManager.GetPropsByID(id);
                        logId = p != null ? p.logName : id.ToString();
                        if (param == "-1")
                        {
                            param = id.ToString();
                        }
                        // Logs -delta even when the floor removed less. For example, n = 2 and
                        // delta 5 leaves 0 but logs -5 with balance 0.
                        Singleton<LogMan>.Instance.ItemChangeRecord(logId, -delta, reason, param, findProp.n, "");
                    }
                }
                // The entry is returned even when delta <= 0 left it unchanged.
                sp = findProp;
                break;
        }
        return sp;
    }

    // 合并属性
    public void MergeCurrency()
    {
        // Folds pending coins and diamonds into the settled balances. Pending values are reset to
        // 0 even when negative, dropping them.
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // 合并现金
        if (sc.pc > 0)
        {
            // Example: c = 100 and pc = 40 gives c = 140 and pc = 0.
            sc.sc.c += sc.pc;
        }
        sc.pc = 0;

        // 合并钻石
        if (sc.pd > 0)
        {
            // Diamonds follow the same rule. pd = -5 leaves d unchanged and resets pd to 0.
            sc.sc.d += sc.pd;
        }
        sc.pd = 0;

        // 合并体力
        Singleton<EnergyManager>.Instance.FitEnergy();
    }

    #region Coupon

    /// <summary>
    /// Adds delta with no sign check, so a negative delta lowers the balance. The log is written
    /// before the event and records the new total.
    /// </summary>
    public void AddCoupon(int delta, string reason, bool delay = false, string param = "-1")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        sc.sc.coupon += delta;

        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.VIP_COUPON), delta, reason, param, sc.sc.coupon, "");
        }

        // delay only suppresses the change event. The coupon is always added directly.
        if (!delay)
        {
            EventManager.Instance.Trigger<CurrencyChangedEvent>()
            .Data(CurrencyChangedEvent.CurrencyType.Coupon)
            .Trigger();
        }
    }

    /// <summary>
    /// Spends all of delta or nothing. Example: coupon 5 with delta 3 leaves 2 and returns true,
    /// while delta 6 returns false and keeps 5. A delta of 0 succeeds, logs and raises the event.
    /// </summary>
    public bool CostCoupon(int delta, string reason, bool delay = false, string param = "-1")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        if (delta < 0)
        {
            return false;
        }

        // A negative delta has already returned false, so this check alone keeps the balance from
        // going below 0.
        if (sc.sc.coupon >= delta)
        {
            sc.sc.coupon -= delta;
            if (!string.IsNullOrEmpty(reason))
            {
                Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.VIP_COUPON), -delta, reason, param, sc.sc.coupon, "");
            }
            if (!delay)
            {
                EventManager.Instance.Trigger<CurrencyChangedEvent>()
                .Data(CurrencyChangedEvent.CurrencyType.Coupon)
                .Trigger();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads the stored coupon field directly. GetPropsCount uses this for VIP_COUPON.
    /// </summary>
    public int GetCoupon()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.coupon;
    }

    #endregion
}
