/*
 * Decorates another player buff with a timed effect for one buff type, handing every other type,
 * and anything outside its period, to the wrapped buff.
 */
using UnityEngine;

public class PeriodPlayerBuff : IPlayerBuff
{
    public IPlayerBuff decorater;
    public int buffType;
    public int beginTime;
    public int duration;

    protected bool IsValid()
    {
        int t = NewTimeUtils.GetLocalStableTime();
        // Active from beginTime up to but not including beginTime + duration; for example, begin
        // 100 and duration 50 is active for times 100 to 149.
        return t >= beginTime && t < beginTime + duration;
    }

    public virtual int GetEnergyCost()
    {
        return decorater.GetEnergyCost();
    }

    public virtual int GetBuffEndTime(int buffType)
    {
        if (buffType == this.buffType && IsValid())
        {
            int t = decorater.GetBuffEndTime(buffType);
            // If the wrapped chain reports the same type ending earlier, that earlier positive end
            // wins.
            if (t > 0 && t < beginTime + duration)
            {
                return t;
            }
            return beginTime + duration;
        }
        return decorater.GetBuffEndTime(buffType);
    }

    public bool UpdateUnique(StorageBuff data)
    {
        // The first buff in the chain whose type matches takes the stored begin time and duration.
        if (buffType == data.t)
        {
            beginTime = data.s;
            duration = data.d;
            return true;
        }
        return decorater.UpdateUnique(data);
    }

    public void Test()
    {
        Debug.LogFormat("Player-Buff-Test: type = {0}, begin = {1}, duration = {2}, valid = {3}", buffType, beginTime, duration, IsValid());
        if (decorater != null)
        {
            decorater.Test();
        }
    }
}
