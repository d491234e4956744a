/*
 * Lowers the wrapped energy cost by one, never below zero, while its period is active.
 */
using UnityEngine;

public class EnergyCostMinusBuff : PeriodPlayerBuff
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
