/*
 * Reduces the wrapped energy cost by one, not below zero, while the period is active.
 */
using UnityEngine;

public class SuperCookerBuff : PeriodPlayerBuff
{
    public override int GetEnergyCost()
    {
        int cost = base.GetEnergyCost();
        if (IsValid())
        {
            cost = Mathf.Max(0, cost - 1);
        }
        return cost;
    }
}
