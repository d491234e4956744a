/*
 * Tracks energy in storage, refilling it over time and handling timed unlimited energy. Once Init
 * has run, Update applies refills through FitEnergy and fires EnergyUnlimitStateChanged when the
 * unlimited state flips; CheckEnergy and CostEnergy read the state cached by the last Update. A
 * refill adds one energy per whole interval since the timer etc, capped at energyMax unless
 * forced. Unlimited time is a start eub plus a length eul, and a stored end time eut is turned
 * into that pair once.
 */
using UnityEngine;

public class EnergyManager : Singleton<EnergyManager>
{
    private bool m_IsInit = false;
    private bool m_IsEnergyUnlimit = false;

    public void Init()
    {
        m_IsInit = true;
    }

    public void Update()
    {
        // Before Init, Update does nothing, so refills and the cached unlimited state stay frozen.
        if (!m_IsInit)
        {
            return;
        }
        
        FitEnergy();

        // CheckEnergy and CostEnergy read this cached flag, so it can lag the real state until the
        // next Update.
        bool unlimit = GetEnergyUnlimitLeft() > 0;
        if (unlimit != m_IsEnergyUnlimit)
        {
            m_IsEnergyUnlimit = unlimit;
            EventManager.Instance.Trigger<EnergyUnlimitStateChanged>().Data().Trigger();
        }
    }

    // 矫正体力
    public void FitEnergy()
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;

        // 当前体力值大于等于{体力上限}，计时器不起作用
        if (GetEnergy() >= Singleton<Globals>.Instance.V.energyMax)
        {
            return;
        }

        int totalSeconds = Singleton<Globals>.Instance.V.energyInterval * 60;

        // 当前-更新时间
        long passSeconds = NewTimeUtils.GetLocalStableTime() - sc.etc;

        if (passSeconds >= totalSeconds)
        {
            // Whole intervals only; e.g. a 300 s interval and 700 s passed give 2 energy, and the
            // leftover 100 s counts toward the next.
            int round = Mathf.FloorToInt(passSeconds / totalSeconds);
            // The refill is not forced, so what it adds is clipped at energyMax.
            ChangeEnergy(round, false, "add_by_time");

            // 注意 : 在外部调用代码内，经常使用(体力满且超过固定值时)先消费再比较，所以必须放在ChangeEnergy后比较 
            if (IsEnergyFull())
            {
                // 体力满时，将计时器时间设为当前时间，没有满的情况下向后补时间
                sc.etc = NewTimeUtils.GetLocalStableTime();
            }
            else
            {
                // 计算出当前体力对应的时间
                sc.etc += round * totalSeconds;
            }
        }
    }

    public int GetEnergy()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.e;
    }

    public void SetEnergy(int energy)
    {
        SingletonPersistent<StorageManager>.Instance.GetStorage().currency.sc.e = energy;
    }

    public bool IsEnergyFull()
    {
        return GetEnergy() >= Singleton<Globals>.Instance.V.energyMax;
    }

    public long GetRecoverEnergyTime()
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Time to the next point is etc plus one interval minus now; e.g. 300 s interval, etc 1000
        // and now 1200 give 100. It can go negative when FitEnergy has not run yet.
        long sub = Singleton<Globals>.Instance.V.energyInterval * 60 + sc.etc - NewTimeUtils.GetLocalStableTime();
        return sub;
    }

    /// <summary>
    /// 检查玩家体力是否足够，根据当前体力
    /// </summary>
    /// <param name="costEnergy">检查消耗量</param>
    /// <returns></returns>
    public bool CheckEnergy(int costEnergy)
    {
        // Unlimited energy skips the balance check entirely.
        if(m_IsEnergyUnlimit)
        {
            return true;
        }

        if (GetEnergy() >= costEnergy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 消费体力
    /// </summary>
    /// <param name="costEnergy"></param>
    /// <returns></returns>
    public bool CostEnergy(int costEnergy, string reason = "")
    {
        // While unlimited, nothing is deducted but success is still returned.
        if (m_IsEnergyUnlimit)
        {
            return true;
        }
        if (GetEnergy() >= costEnergy)
        {
            DecEnergy(costEnergy, reason);
            return true;
        }
        return false;
    }

    public void AddEnergy(int deltaEnergy, string reason = "")
    {
        // Forced, so this can push energy above max.
        ChangeEnergy(deltaEnergy, true, reason);
    }

    public void DecEnergy(int deltaEnergy, string reason = "")
    {
        ChangeEnergy(-deltaEnergy, false, reason);
    }

    /// <summary>
    /// 改变玩家体力
    /// </summary>
    /// <param name="deltaEnergy">增量,负数减</param>
    /// <param name="isForceAdd">是否强制增加，强制增加的不受容量计算影响</param>
    public void ChangeEnergy(int deltaEnergy, bool isForceAdd = false, string reason = "")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // The full state is read before the change so the timer restart below can tell that energy
        // has left full.
        int oldEnergy=GetEnergy();
        bool isEnergyFull=IsEnergyFull();
        if (deltaEnergy>0)
        {
            if(isEnergyFull)
            {
                if(!isForceAdd)
                {
                    deltaEnergy = 0;
                }
            }
            else
            {
                // e.g. max 30, energy 28 and an unforced gain of 5 becomes 2.
                if(!isForceAdd&&(oldEnergy+deltaEnergy)> Singleton<Globals>.Instance.V.energyMax)
                {
                    deltaEnergy = Singleton<Globals>.Instance.V.energyMax - oldEnergy;
                }
            }
        }
        else
        {
            // Losses stop at zero, so energy never goes below zero here.
            if (oldEnergy + deltaEnergy < 0)
            {
                deltaEnergy = -oldEnergy;
            }
        }

        sc.sc.e += deltaEnergy;

        var newEnergy = sc.sc.e;
        if (!string.IsNullOrEmpty(reason))
        {
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.ENERGY), deltaEnergy, reason, "0", newEnergy, "");
        }

        // Dropping from full to below max starts the refill timer now, since time spent full earns
        // nothing.
        if (isEnergyFull && newEnergy < Singleton<Globals>.Instance.V.energyMax)
        {
            sc.etc = NewTimeUtils.GetLocalStableTime();
        }
    }

    public void SetEnergyUnlimit(int seconds, string reason = "", string param1 = "")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Replaces any unlimited time left rather than adding to it, then caps the length at
        // energyUnlimitMax.
        sc.eub = NewTimeUtils.GetLocalStableTime();
        sc.eul = seconds;

        sc.eul = Mathf.Min((int)sc.eul, Singleton<Globals>.Instance.V.energyUnlimitMax);

        if (!string.IsNullOrEmpty(reason))
        {
            // The integer division happens before rounding; e.g. 3600 s with a 300 s interval logs
            // 12, shown as added to current energy.
            int num = Mathf.RoundToInt(seconds / (Singleton<Globals>.Instance.V.energyInterval * 60));
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.ENERGY), num, reason, seconds.ToString(), GetEnergy() + num, param1);
        }

        // Calling Update refreshes the cached state and fires the change event at once.
        Update();
    }

    public void AddEnergyUnlimit(int seconds, string reason = "", string param1 = "")
    {
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Time already running is extended without moving its start; otherwise a new period starts
        // now. No Update follows, so the cached state changes on the next Update.
        if (sc.eul > 0)
        {
            sc.eul += seconds;
        }
        else
        {
            sc.eul = seconds;
            sc.eub = NewTimeUtils.GetLocalStableTime();
        }

        sc.eul = Mathf.Min((int)sc.eul, Singleton<Globals>.Instance.V.energyUnlimitMax);

        if (!string.IsNullOrEmpty(reason))
        {
            int num = Mathf.RoundToInt(seconds / (Singleton<Globals>.Instance.V.energyInterval * 60));
            Singleton<LogMan>.Instance.ItemChangeRecord(PropsID.GetLogName(PropsID.ENERGY), num, reason, seconds.ToString(), GetEnergy() + num, param1);
        }
    }

    public long GetEnergyUnlimitLeft()
    {
        long localNow = NewTimeUtils.GetLocalStableTime();
        StorageCurrency sc = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // A stored end time is used once: if it is in the future and shorter than the cap, it
        // becomes a length counted from now; either way it is cleared.
        if (sc.eut > 0)
        {
            if (sc.eut > localNow && sc.eut - localNow < Singleton<Globals>.Instance.V.energyUnlimitMax)
            {
                sc.eul = sc.eut - localNow;
                sc.eub = localNow;
            }
            sc.eut = 0;
        }
        // Returns -1 when no period is active or its start lies in the future; an expired period
        // zeroes the length but still returns the negative remainder on that call.
        if (sc.eub <= localNow && sc.eul > 0)
        {
            long secLeft = sc.eul - (localNow - sc.eub);
            if (secLeft < 0)
            {
                sc.eul = 0;
            }
            return secLeft;
        }
        return -1;
    }

    public bool IsEnergyUnlimit()
    {
        return m_IsEnergyUnlimit;
    }

    public long GetRecoverFullEnergyNeedSeconds()
    {
        long time = 0L;
        // Energy at or above max returns 0.
        if (GetEnergy() < Singleton<Globals>.Instance.V.energyMax)
        {
            // 体力满了以后会减少CD时间，这个值会大于max,补正至max时采用其它的算法.
            if (GetEnergy() + 1 < Singleton<Globals>.Instance.V.energyMax)
            {
                // Counts each missing point except the last as a full interval, then adds the time
                // left on the running one; e.g. max 30, energy 27, 300 s interval and 100 s left
                // give 600 + 100 = 700.
                time = Singleton<Globals>.Instance.V.energyInterval * 60 * (Singleton<Globals>.Instance.V.energyMax - GetEnergy() - 1);
            }

            // 由于计时器的计时时间设为当前时间后，下面的算法会返回整个等待时间，所以当体力满时，传入等于体力上限的体力值
            time += GetRecoverEnergyTime();
        }
        return time;
    }
}
