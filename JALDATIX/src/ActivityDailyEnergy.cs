/*
 * Daily energy activity with three time windows per day. Each window grants its reward for free
 * during its hours, or for diamonds once the window has passed. Window bounds, reward and cost are
 * parsed from a global config string. Which windows were claimed, and when, live in the persistent
 * storage record. GetState compares the current hour with a window and that record, and CheckReset
 * clears the record once the stored time falls on another day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0618

/// <summary>
/// One window: Begin and End are hours of the day, Reward is the amount granted and Cost is the
/// diamond price after the window.
/// </summary>
public class DailyEnergyCfg
{
    public int Begin;
    public int End;
    public int Reward;
    public int Cost;
}

public class ActivityDailyEnergy : MainTableActivity
{
    public ActivityDailyEnergy(EnumActivityType type, TableActivity activityData) : base(type, activityData)
    {
        
    }

    DailyEnergyCfg[] m_Cfg;

    /// <summary>
    /// Stable local timestamp used for every stored time and day comparison.
    /// </summary>
    long GetNow()
    {
        return NewTimeUtils.GetLocalStableTime();
    }
    
    bool IsSameDay()
    {
        return Utils.IsSameDay (SingletonPersistent<StorageManager>.Instance.GetStorage().activity.energy.time, GetNow ());
    }

    /// <summary>
    /// True when the stored claim time lies in the future. GetState then reports every window as
    /// Claimed and CheckReset does nothing.
    /// </summary>
    bool IsCheat()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().activity.energy.time > GetNow ();
    }

    bool IsClaimed(int index)
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage ().activity.energy.index.Contains (index);
    }

    public override void LoadLocalConfig()
    {
        // The string holds comma-separated entries of the form begin-end:reward:cost; for example
        // "8-12:30:10" gives Begin 8, End 12, Reward 30, Cost 10. An entry without exactly three
        // colon parts leaves its slot null, and a field that fails to parse stays 0.
        string[] ds = Singleton<Globals>.Instance.V.dailyEnergy.Split(',');
        m_Cfg = new DailyEnergyCfg[3];
        for (int i = 0; i < ds.Length; i++)
        {
            string[] d = ds[i].Split (':');
            if (d.Length == 3) {
                DailyEnergyCfg cfg = new DailyEnergyCfg ();
                string[] t = d [0].Split ('-');
                if (t.Length == 2) {
                    int tb = 0;
                    if (Int32.TryParse (t [0], out tb)) {
                        cfg.Begin = tb;
                    }
                    int te = 0;
                    if (Int32.TryParse (t [1], out te)) {
                        cfg.End = te;
                    }
                }
                int r = 0;
                if (Int32.TryParse (d [1], out r)) {
                    cfg.Reward = r;
                }
                int c = 0;
                if (Int32.TryParse (d [2], out c)) {
                    cfg.Cost = c;
                }
                m_Cfg [i] = cfg;
            }
        }
        // Resetting at load drops claims from an earlier day before any state is read.
        CheckReset();
    }

    public override RedPointData GetRedPointData()
    {
        // Windows are numbered 1 to 3, and any window claimable for free yields a red point with
        // count 1.
        for (int i = 1; i <= 3; i++) {
            var c = GetState (i);
            if (c == DailyEnergyState.FreeClaim) {
                return new RedPointData () {
                    Type = RedPointType.Number,
                    Num = 1,
                };
            }
        }

        return null;
    }

    public override bool CanAutoPop(int showCount)
    {
        // Auto-popup happens only when energy is limited, at 20 or below, and a window is free to
        // claim.
        if (!Singleton<EnergyManager>.Instance.IsEnergyUnlimit() && Singleton<EnergyManager>.Instance.GetEnergy() <= 20)
        {
            var redPointData = GetRedPointData();
            if (redPointData != null && redPointData.Type != RedPointType.None)
            {
                return true;
            }
        }
        return false;
    }
    
    public override string GetAutoKey()
    {
        return "activity_energy";
    }

    public override void LoadSubController(Action<ActivityMainSubController> onLoaded)
    {
        ResourceManager.LoadUI("event_center/Prefabs/daily_energy", delegate(GameObject obj)
        {
            onLoaded(obj.GetComponent<ActivityEnergyController>());
        });
    }

    public DailyEnergyState GetState(int index)
    {
        if (IsCheat()) {
            return DailyEnergyState.Claimed;
        }

        // Resetting here lets a day change during a session clear the previous day's claims.
        CheckReset();

        if (index > 0 && index <= 3) {
            var cfg = m_Cfg[index - 1];
            var s = DailyEnergyState.DoNotClaim;
            // The hour comes from the device clock, while reset and claim times use the stable
            // timestamp. Example for window 12–14: at 13:00 an unclaimed window is FreeClaim, at
            // 11:00 it is DoNotClaim, and at 15:00 it is PayClaim. A claimed window is Claimed
            // both during and after its hours.
            DateTime localNow = DateTime.Now;
            int h = localNow.Hour;
            int begin = cfg.Begin;
            int end = cfg.End;
            if (h >= begin && h < end) {

                if (IsClaimed (index)) {
                    s = DailyEnergyState.Claimed;
                } else {
                    s = DailyEnergyState.FreeClaim;
                }
            } else if (h < begin) {
                s = DailyEnergyState.DoNotClaim;
            } else if (h >= end) {
                if (IsClaimed (index)) {
                    s = DailyEnergyState.Claimed;
                } else {
                    s = DailyEnergyState.PayClaim;
                }
            }
            return s;
        }
        return DailyEnergyState.DoNotClaim;
    }

    public void CheckReset()
    {
        // A stored time on another day that is not in the future starts a fresh day, with an empty
        // claim list and the time set to now.
        if (!IsSameDay () && !IsCheat ()) {
            var act = SingletonPersistent<StorageManager>.Instance.GetStorage().activity;
            act.energy.index = new List<int> ();
            act.energy.time = GetNow ();
        }
    }

    /// <summary>
    /// Marks the window claimed and stamps the claim time, which CheckReset later compares with the
    /// current day.
    /// </summary>
    public void SetClaimed(int id)
    {
        StorageActivity act = SingletonPersistent<StorageManager>.Instance.GetStorage().activity;
        var index = act.energy.index;
        index.Add (id);
        act.energy.index = index;
        act.energy.time = GetNow ();
    }

    /// <summary>
    /// Removes a window from today's claims, so its hour-based state applies again.
    /// </summary>
    public void ClearClaimByIndex (int id) {
        StorageActivity act = SingletonPersistent<StorageManager>.Instance.GetStorage().activity;
        var index = act.energy.index;
        if (index.Contains (id)) {
            index.Remove (id);
        }
        act.energy.index = index;
    }

    /// <summary>
    /// Returns null for indexes outside 1–3 and for slots the config left unfilled.
    /// </summary>
    public DailyEnergyCfg GetCfg(int index)
    {
        DailyEnergyCfg cfg = null;
        if (index > 0 && index <= 3) {
            cfg = m_Cfg [index - 1];
        }
        return cfg;
    }

    public void Clear()
    {
        StorageActivity act = SingletonPersistent<StorageManager>.Instance.GetStorage().activity;
        act.energy.index = new List<int>();
        act.energy.time = 0;
    }

    /// <summary>
    /// Number of windows claimed today, passed along in diamond and energy logging.
    /// </summary>
    public int GetTotalRewrdCount()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage ().activity.energy.index.Count;
    }
}
