/*
 * Maps one leaderboard row to and from a SimpleJSON node. Parse creates a default item, and _Parse
 * copies each present key, strings through Value and numbers through AsInt. ToJson writes all five
 * fields back, so keys absent from the input come out with strings null and numbers 0.
 */
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class LeaderBoardItem
{
    public string facebookId;
    public int playerId;
    public string facebookName;
    public int score;
    public int rank;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["facebookId"] = facebookId;
        _root["playerId"] = playerId;
        _root["facebookName"] = facebookName;
        _root["score"] = score;
        _root["rank"] = rank;
        return _root;
    }

    /// <summary>
    /// A null node returns the item with all defaults.
    /// </summary>
    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["facebookId"] != null)
        {
            facebookId = N["facebookId"].Value;
        }
        if (N["playerId"] != null)
        {
            playerId = N["playerId"].AsInt;
        }
        if (N["facebookName"] != null)
        {
            facebookName = N["facebookName"].Value;
        }
        if (N["score"] != null)
        {
            score = N["score"].AsInt;
        }
        if (N["rank"] != null)
        {
            rank = N["rank"].AsInt;
        }
    }

    public static LeaderBoardItem Parse(SimpleJSON.JSONNode N)
    {
        LeaderBoardItem _v = new LeaderBoardItem { };
        _v._Parse(N);
        return _v;
    }
}
