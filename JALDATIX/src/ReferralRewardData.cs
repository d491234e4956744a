/*
 * A two-integer record read from and written to SimpleJSON nodes. Parse starts from zeros, and
 * _Parse copies playerId and stageId only when their keys are present. ToJson always writes both,
 * so a missing key comes back out as 0.
 */
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class ReferralRewardData 
{
    public int playerId;

    public int stageId;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["playerId"] = playerId;
        _root["stageId"] = stageId;
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["playerId"] != null)
        {
            playerId = N["playerId"].AsInt;
        }
        if (N["stageId"] != null)
        {
            stageId = N["stageId"].AsInt;
        }
    }

    public static ReferralRewardData Parse(SimpleJSON.JSONNode N)
    {
        ReferralRewardData _v = new ReferralRewardData { };
        _v._Parse(N);
        return _v;
    }
}
