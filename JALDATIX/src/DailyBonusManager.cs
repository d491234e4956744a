/*
 * Runs a daily check-in reward cycle alongside a longer track of accumulated check-in days. The
 * constructor splits the bonus table into two lists by bonus class and takes each list's last day
 * as that cycle's length. CanShowDailyBonus compares the stored claim time with the current
 * refresh day. A claim on the previous day keeps the streak, a claim on the same day blocks
 * claiming, and a longer gap resets it to day 1. SetCollectDay records the claimed day, raises the
 * accumulated count and stamps the time, and getPropsByDay turns table rows into reward props.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Assertions;

// 新的签到机制
public class DailyBonusManager : Singleton<DailyBonusManager>
{
    List<TableDailyBonus> normalBonus;
    List<TableDailyBonus> accumulatedBonus;
    
    public int MaxDailyBonusDay = 7;
    public int MaxAccumulatedDay = 28;
    
    public DailyBonusManager()
    {
        var t = TableManager.GetDailyBonusList();

        normalBonus = new List<TableDailyBonus>();
        accumulatedBonus = new List<TableDailyBonus>();

        for (int i = 0; i < t.Count; i++)
        {
            var container = t[i];
            switch (container.bonusClass)
            {
                case GameConsts.BonusClass.DAILY:
                    normalBonus.Add(container);
                    break;
                case GameConsts.BonusClass.ACCUMULATED:
                    accumulatedBonus.Add(container);
                    break;
            }
        }
        // The day of the last row in each class is used as the cycle length, not the largest day.
        // A class with no rows makes the index -1 and throws.
        MaxDailyBonusDay = normalBonus[normalBonus.Count - 1].day;
        MaxAccumulatedDay = accumulatedBonus[accumulatedBonus.Count - 1].day;
    }

    public List<TableDailyBonus> getNormalBonus()
    {
        return normalBonus;
    }

    public List<TableDailyBonus> getAccumulatedBonus()
    {
        return accumulatedBonus;
    }

    public bool isOpen()
    {
        return GameUtils.IsPassLevel(Globals.Instance.V.dailyBonusOpenLimit, true) && NewTimeUtils.isTimeValid;
    }

    public bool CanShowDailyBonus()
    {
        if (!isOpen())
        {
            return false;
        }
        
        var storage = StorageManager.Instance.GetStorage();
        var storageTimestamp = storage.bonus.time;
        // A zero time means nothing has been claimed since the record was created or reset. Both
        // day counters are forced to 1 and the bonus can be shown.
        if (storageTimestamp == 0)
        {
            if (storage.bonus.rewardDay != 1)
            {
                storage.bonus.rewardDay = 1;
            }

            if (storage.bonus.currentDay != 1)
            {
                storage.bonus.currentDay = 1;
            }

            return true;
        }

        var storageDayInt = NewTimeUtils.UtcTimeToDateInt((int) storageTimestamp);
        var nowDayInt = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
        
        // The last claim was on the previous refresh day, so the streak continues and currentDay
        // is brought in line with rewardDay.
        if (nowDayInt - storageDayInt == 1)
        {
            if (storage.bonus.currentDay != storage.bonus.rewardDay)
            {
                storage.bonus.currentDay = storage.bonus.rewardDay;
            }

            return true;
        }
        
        // 今天已经签到过了
        if (nowDayInt - storageDayInt == 0)
        {
            return false;
        }
        
        // Any other gap, such as two or more days or a stored day later than now, breaks the
        // streak. Zeroing the time sends the next check down the first-claim branch.
        if (storage.bonus.rewardDay != 1)
        {
            storage.bonus.rewardDay = 1;
        }

        if (storage.bonus.time != 0)
        {
            storage.bonus.time = 0;
        }

        if (storage.bonus.currentDay != 1)
        {
            storage.bonus.currentDay = 1;
        }

        return true;
    }

    // 距离下次刷新还有多久
    public int getNextDayTimeLeft()
    {
        // Gives the seconds until the next refresh, truncated toward zero by the int cast.
        return (int) (NewTimeUtils.GetNextRefreshUTCTime() - NewTimeUtils.GetServerUTCDateTime()).TotalSeconds;
    }

    public int GetBounsDay()
    {
        System.Diagnostics.Debug.Assert(StorageManager.HasInstance);
        
        return StorageManager.Instance.GetStorage().bonus.rewardDay;
    }

    public int getCurrentDay()
    {
        return StorageManager.Instance.GetStorage().bonus.currentDay;
    }

    public int getAccumulatedDay()
    {
        return StorageManager.Instance.GetStorage().bonus.accumulated;
    }

    public void setAccumulatedClaimDay (int day)
    {
        var storage = StorageManager.Instance.GetStorage();
        // Reaching the last accumulated day wraps the track. For example, with MaxAccumulatedDay
        // 28, day 28 stores claimAccumulated 0 and sets accumulated back to 1.
        if (day >= MaxAccumulatedDay)
        {
            day = 0;
            storage.bonus.accumulated = 1;
        }

        storage.bonus.claimAccumulated = day;
    }

    public List<Props> getPropsByDay(int day, int bonusClass)
    {
        var result = new List<Props>();
        var bonuses = normalBonus;
        if (bonusClass == GameConsts.BonusClass.ACCUMULATED)
        {
            bonuses = accumulatedBonus;
        }
        
        // Only the first row matching the day is used, because the loop breaks after it. Props and
        // reward are paired by index up to the shorter array. If no row matches, the list comes
        // back empty.
        var selectQuery = from itemCfg in bonuses where itemCfg.day == day select itemCfg;
        foreach (var bonusItem in selectQuery)
        {
            var minLength = Math.Min(bonusItem.props.Length, bonusItem.reward.Length);
            for (int i = 0; i < minLength; i++)
            {
                var props = new Props();
                props.id = bonusItem.props[i];
                props.amount = bonusItem.reward[i];
                result.Add(props);
            }
            
            break;
        }
        return result;
    }

    public void SetCollectDay(int day)
    {
        var storage = StorageManager.Instance.GetStorage();
        // Days past the daily cycle wrap to 1. For example, day 8 with MaxDailyBonusDay 7 stores
        // 1.
        if (day > MaxDailyBonusDay)
        {
            day = 1;
        }

        var curTotal = storage.bonus.accumulated + 1;

        storage.bonus.rewardDay = day;
        storage.bonus.accumulated = curTotal;

        // Stores the refresh-day time rather than the moment of the claim, which is what
        // CanShowDailyBonus later converts back into a day.
        storage.bonus.time = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());
    }

    public int getNextBonusDay()
    {
        var claimedDay = StorageManager.Instance.GetStorage().bonus.claimAccumulated;
        // A claimed day of 0 means nothing has been claimed on this track yet, so the first
        // accumulated row's day comes next.
        if (claimedDay == 0)
        {
            return accumulatedBonus[0].day;
        }
        
        for (int i = 0; i < accumulatedBonus.Count; i++)
        {
            if (accumulatedBonus[i].day == claimedDay)
            {
                if (i < accumulatedBonus.Count)
                {
                    return accumulatedBonus[i + 1].day;
                }
                else
                {
                    break;
                }
            }
            
        }
        
        // Reached when the claimed day matches no accumulated row.
        return 0;
    }

    public void ResetDailyBonus(int day = 1)
    {
        var storage = StorageManager.Instance.GetStorage();
        storage.bonus.rewardDay = day;
        // Because the time is cleared, the next CanShowDailyBonus call takes the first-claim
        // branch, which sets rewardDay back to 1 whatever day was passed in.
        storage.bonus.time = 0L;
        storage.bonus.accumulated = 0;
        storage.bonus.claimAccumulated = 0;
    }

    public void changeToNextDay()
    {
        var storage = StorageManager.Instance.GetStorage();
        // Moves the stored claim time back 86400 seconds, so the next check treats the claim as
        // made the day before and allows another one.
        storage.bonus.time -= 3600 * 24;
    }
}
