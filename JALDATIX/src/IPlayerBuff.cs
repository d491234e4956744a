using UnityEngine;

/// <summary>
/// Buffs form a decorator chain; each link handles its own type and delegates the rest.
/// </summary>
public interface IPlayerBuff
{
    int GetEnergyCost();
    // get end time for specified buff type, return 0 if not existed or end.
    int GetBuffEndTime(int buffType);
    bool UpdateUnique(StorageBuff data);
    void Test();
}

/// <summary>
/// End of the chain: default energy cost and no buffs.
/// </summary>
public class BasePlayerBuff : IPlayerBuff
{
    public int GetEnergyCost()
    {
        return Globals.Instance.V.energyCost;
    }

    public int GetBuffEndTime(int buffType)
    {
        return 0;
    }

    public bool UpdateUnique(StorageBuff data)
    {
        return false;
    }

    public void Test()
    {
        Debug.Log("Player-Buff-Test: BasePlayerBuff");
    }
}
