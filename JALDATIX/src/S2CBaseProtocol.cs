/*
 * Turns raw server response JSON into typed response objects. S2CBaseProtocol.Parse picks a
 * subclass by exact, case-sensitive protocol name and hands the JSON string to that subclass's
 * static Parse. Each subclass inherits errno and errmsg from the base and reports its endpoint
 * path and name through the overridden Protocol and ProtocolName. S2CBind and S2CClaimGifts read
 * errno and errmsg first, and then any payload under data.
 */
using System.Collections.Generic;
using System;
using LitJson;
using SimpleJSON;

public class S2CBaseProtocol
{
    public int errno;
    public string errmsg;

    /// <summary>
    /// Unmatched names, including null, fall through to a plain S2CBaseProtocol with errno 0,
    /// errmsg null and empty Protocol and ProtocolName, and the JSON is never read.
    /// </summary>
    public static S2CBaseProtocol Parse(string protocolName, string json)
    {
        switch (protocolName)
        {
            case "Login":
                return S2CLogin.Parse(json);
            case "GetProfile":
                return S2CGetProfile.Parse(json);
            case "CreateProfile":
                return S2CCreateProfile.Parse(json);
            case "UploadProfile":
                return S2CUploadProfile.Parse(json);
            case "UploadProfileDelta":
                return S2CUploadProfileDelta.Parse(json);
            case "VerifyFulfilled":
                return S2CVerifyFulfilled.Parse(json);
            case "Restore":
                return S2CRestore.Parse(json);
            case "GetRewards":
                return S2CGetRewards.Parse(json);
            case "ClaimRewards":
                return S2CClaimRewards.Parse(json);
            case "Heatbeat":
                return S2CHeatbeat.Parse(json);
            case "GetComplain":
                return S2CGetComplain.Parse(json);
            case "SendComplain":
                return S2CSendComplain.Parse(json);
            case "ReadComplain":
                return S2CReadComplain.Parse(json);
            case "Bind":
                return S2CBind.Parse(json);
            case "LikeUs":
                return S2CLikeUs.Parse(json);
            case "RewardKey":
                return S2CRewardKey.Parse(json);
            case "GetGiftTo":
                return S2CGetGiftTo.Parse(json);
            case "GetGiftFrom":
                return S2CGetGiftFrom.Parse(json);
            case "ClaimGifts":
                return S2CClaimGifts.Parse(json);
            case "SendGifts":
                return S2CSendGifts.Parse(json);
            case "GetProfileList":
                return S2CGetProfileList.Parse(json);
            case "UpdateLeaderboard":
                return S2CUpdateLeaderboard.Parse(json);
            case "GetLeaderboard":
                return S2CGetLeaderboard.Parse(json);
            case "SendReferrerCode":
                return S2CSendReferrerCode.Parse(json);
            case "ReferralFinishTarget":
                return S2CReferralFinishTarget.Parse(json);
            case "GetReferralRewardList":
                return S2CGetReferralRewardList.Parse(json);
            case "ClaimReferralReward":
                return S2CClaimReferralReward.Parse(json);

        }
        return new S2CBaseProtocol();
    }

    /// <summary>
    /// The base returns empty strings; subclasses override both properties to expose their readonly
    /// fields.
    /// </summary>
    public virtual string Protocol => "";
    public virtual string ProtocolName => "";
}

/// <summary>
/// The response to the bind endpoint; its payload class Data has no fields.
/// </summary>
public class S2CBind : S2CBaseProtocol
{
    readonly string protocol = "/profile/bind";
    readonly string protocolName = "Bind";
    public Data data;

    public override string Protocol => protocol;
    public override string ProtocolName => protocolName;

    /// <summary>
    /// Writes data as an empty object whatever the data field holds.
    /// </summary>
    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject { };
        _root["errno"] = errno;
        _root["errmsg"] = errmsg;
        _root["data"] = new SimpleJSON.JSONObject();
        return _root;
    }

    /// <summary>
    /// data gets an empty Data before parsing, and no data key in the JSON is read, so only errno
    /// and errmsg carry information. If JSON.Parse yields null, both keep their defaults: errno 0
    /// and errmsg null.
    /// </summary>
    public static S2CBind Parse(string json)
    {
        S2CBind _v = new S2CBind { };
        SimpleJSON.JSONNode jNode = null;
        _v.data = new S2CBind.Data();
        jNode = SimpleJSON.JSON.Parse(json);
        if (jNode != null)
        {
            if (jNode["errno"] != null)
            {
                _v.errno = jNode["errno"].AsInt;
            }
            if (jNode["errmsg"] != null)
            {
                _v.errmsg = jNode["errmsg"].Value;
            }
        }
        return _v;
    }

    [System.Serializable]
    public class Data
    {
    }
}

/// <summary>
/// The response to the gift claim endpoint. data maps each key of the response's data object to a
/// bool.
/// </summary>
public class S2CClaimGifts : S2CBaseProtocol
{
    readonly string protocol = "/gift/claim";
    readonly string protocolName = "ClaimGifts";
    public Dictionary<string, bool> data = new Dictionary<string, bool>();

    public override string Protocol => protocol;
    public override string ProtocolName => protocolName;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject { };
        _root["errno"] = errno;
        _root["errmsg"] = errmsg;
        _root["data"] = new SimpleJSON.JSONObject();
        foreach (var _kv in this.data)
        {
            _root["data"][_kv.Key] = _kv.Value;
        }
        return _root;
    }

    public static S2CClaimGifts Parse(string json)
    {
        S2CClaimGifts _v = new S2CClaimGifts { };
        SimpleJSON.JSONNode jNode = null;
        SimpleJSON.JSONNode jsonNoderoot = null;
        jNode = SimpleJSON.JSON.Parse(json);
        jsonNoderoot = jNode;
        if (jNode != null)
        {
            if (jNode["errno"] != null)
            {
                _v.errno = jNode["errno"].AsInt;
            }
            if (jNode["errmsg"] != null)
            {
                _v.errmsg = jNode["errmsg"].Value;
            }
        }
        // A null root means there is no payload either, so the object returns with only its
        // defaults.
        if (jsonNoderoot == null)
        {
            return _v;
        }
        if (jsonNoderoot["data"] != null)
        {
            // Rebuilt before the loop. Entries with an empty key or a null value are skipped, so
            // {"data":{"g1":true,"":false}} yields only g1→true.
            _v.data = new Dictionary<string, bool> { };
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> _kv in jsonNoderoot["data"])
            {
                if (string.IsNullOrEmpty(_kv.Key) || _kv.Value == null)
                {
                    continue;
                }
                _v.data.Add(_kv.Key, _kv.Value.AsBool);
            }
        }
        return _v;
    }
}
