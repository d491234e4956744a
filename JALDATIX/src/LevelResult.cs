/*
 * Holds one level's counters and derives the score and the outcome from them. Goal picks which
 * counter counts as the score: coins plus combo coins, dishes, or likes. Score uses ComboCoinLogic
 * for decisions, while ScoreForView uses ComboCoin for display. Success needs Score to reach
 * GoalValue with no broken level target.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelResult
{
    public int MapId { get; set; }

    public int LevelId { get; set; }

    public int Like { get; set; }

    public int Dish { get; set; }

    public int Coin { get; set; }

    public int Medal { get; set; }

    public int Tip { get; set; }

    public int ComboCoin { get; set; }

    public int ComboCoinLogic { get; set; }

    public int DelayComboCoin { get; set; }

    public GoalMode Goal { get; set; }

    public int GoalValue { get; set; }

    public GameMode Mode { get; set; }

    public TableLevelTarget Target { get; set; }

    public int UnHappyCount { get; set; }

    public int GabageFoodCount { get; set; }

    public int BurnFoodCount { get; set; }

    public int TimeLimit { get; set; }

    public int CountLimit { get; set; }

    public int Diamond { get; set; }

    public int Energy { get; set; }

    public int Exp { get; set; }

    public int NextLevelId { get; set; }

    public bool IsNewLevel { get; set; }

    public bool HasKey { get; set; }

    public bool clickedUpgrade { get; set; }

    public Customer UnHappyCustomer;

    public Content BurnContent;

    public bool IsVipServed;

    public Dictionary<int, int> ComboLog;

    public int Score
    {
        get
        {
            int score = 0;
            // Goal Coin with Coin 120 and ComboCoinLogic 30 gives 150; a Goal outside the three
            // cases gives 0.
            switch (this.Goal)
            {
                case GoalMode.Coin:
                    score = this.Coin + this.ComboCoinLogic;
                    break;
                case GoalMode.Dish:
                    score = this.Dish;
                    break;
                case GoalMode.Like:
                    score = this.Like;
                    break;
            }
            return score;
        }
    }

    public int ScoreForView
    {
        get
        {
            int score = 0;
            switch (this.Goal)
            {
                case GoalMode.Coin:
                    score = this.Coin + this.ComboCoin;
                    break;
                case GoalMode.Dish:
                    score = this.Dish;
                    break;
                case GoalMode.Like:
                    score = this.Like;
                    break;
            }
            return score;
        }
    }

    /// <summary>
    /// Adds only to the counter chosen by Goal; combo coins are untouched, and other goals add
    /// nothing.
    /// </summary>
    public void AddScore(int score)
    {
        switch (this.Goal)
        {
            case GoalMode.Coin:
                this.Coin += score;
                break;
            case GoalMode.Dish:
                this.Dish += score;
                break;
            case GoalMode.Like:
                this.Like += score;
                break;
        }
    }

    /// <summary>
    /// Counts how often each combo id occurred, creating the log on first use; combos worth no coin
    /// are skipped.
    /// </summary>
    public void AddComboLog(TableCombo combo)
    {
        if(this.ComboLog == null)
            this.ComboLog = new Dictionary<int, int>();
        if (combo.coin > 0)
        {
            if(!this.ComboLog.ContainsKey(combo.id))
                this.ComboLog.Add(combo.id, 0);
            this.ComboLog[combo.id] += 1;
        }
    }
    
    public void ShowComboLog()
    {
        if (this.ComboLog != null)
        {
            foreach (var kv in this.ComboLog)
            {
                Debug.LogFormat("QA-DEBUG: combo{0}, {1} times", kv.Key, kv.Value);
            }
        }
    }

    /// <summary>
    /// Returns true once the target is broken: AllHappy with any unhappy customer, NoGarbage with
    /// any garbage food, or NoBurn with any burnt food. No target, or any other target name, gives
    /// false. Target names are compared as enum strings.
    /// </summary>
    public bool CheckGameTargetFalse()
    {
        if (Target == null)
            return false;
        if (Target.levelTarget == EnumLevelTarget.AllHappy.ToString())
        {
            return UnHappyCount > 0;
        }
        else if (Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
        {
            return GabageFoodCount > 0;
        }
        else if (Target.levelTarget == EnumLevelTarget.NoBurn.ToString())
        {
            return BurnFoodCount > 0;
        }
        return false;
    }
    
    public bool IsSuccess
    {
        get
        {
            if (CheckGameTargetFalse())
                return false;
            // GoalValue 100 with Score 100 succeeds, while a broken target fails at any score.
            return Score >= GoalValue;
        }
    }

    public bool NeedTryAgain
    {
        get
        {
            if (CheckGameTargetFalse())
                return true;
            return false;
        }
    }

    /// <summary>
    /// Compares only the score and ignores the target, unlike IsSuccess.
    /// </summary>
    public bool NeedExtra
    {
        get { return Score < GoalValue; }
    }

    /// <summary>
    /// Forces a failing score by capping the counter at one below the goal: Coin 150 with goal 100
    /// becomes 99, while 60 stays. For coins the combo amounts are zeroed first, so they cannot
    /// lift Score back over the goal.
    /// </summary>
    public void GMFailure()
    {
        switch (this.Goal)
        {
            case GoalMode.Coin:
                ComboCoin = 0;//过关失败时，连击的金额清零
                ComboCoinLogic = 0;
                this.Coin = Mathf.Min(this.Coin, this.GoalValue - 1);
                break;
            case GoalMode.Dish:
                this.Dish = Mathf.Min(this.Dish, this.GoalValue - 1);
                break;
            case GoalMode.Like:
                this.Like = Mathf.Min(this.Like, this.GoalValue - 1);
                break;
        }
    }

    /// <summary>
    /// Sets all three counters to the goal, so Score reaches GoalValue for Dish and Like, and also
    /// for Coin when the combo coins are not negative. A broken target still makes IsSuccess false.
    /// </summary>
    public void GMSuccess()
    {
        Coin = GoalValue;
        Dish = GoalValue;
        Like = GoalValue;
    }

    /// <summary>
    /// Clears the target counters, so CheckGameTargetFalse reports false until the next violation.
    /// </summary>
    public void ResetTarget()
    {
        UnHappyCount = 0;
        GabageFoodCount = 0;
        BurnFoodCount = 0;
    }
}
