/*
 * Holds the reward table rows of one stage and maps a leaderboard rank to a reward id or a box
 * type.
 */
using System.Collections.Generic;

public class WorldChefData
{
    public int start;
    public int end;
    public int rewardId;
    public int boxType;
}

public class WorldChefRewardCfg
{
    private List<WorldChefData> worldChefRewardData = new List<WorldChefData>();
    
    /// <summary>
    /// Copies only the table rows whose stage matches.
    /// </summary>
    public WorldChefRewardCfg(int stage)
    {
        var list = TableManager.GetWorldChefRewardList();
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i].stage == stage)
            {
                WorldChefData data = new WorldChefData();
                data.start = list[i].start;
                data.end = list[i].end;
                data.rewardId = list[i].rewardId;
                data.boxType = list[i].boxType;
                
                worldChefRewardData.Add(data);
            }
        }
    }

    public int GetBoxType(int rank)
    {
        int boxType = 0;
        foreach (var data in worldChefRewardData)
        {
            // rank is 0-based while the table ranges are 1-based and inclusive, so rank 0 matches
            // a row with start 1. The first match wins, and no match returns 0.
            if (rank + 1 >= data.start && rank + 1 <= data.end)
            {
                boxType = data.boxType;
                break;
            }
        }

        return boxType;
    }

    public int GetReward(int rank)
    {
        // Same lookup as GetBoxType; returns 0 when no range holds the rank.
        int id = 0;
        foreach (var data in worldChefRewardData)
        {
            if (rank + 1 >= data.start && rank + 1 <= data.end)
            {
                id = data.rewardId;
                break;
            }
        }

        return id;
    }
}
