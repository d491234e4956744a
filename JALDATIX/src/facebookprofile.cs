/*
 * Describes a nested profile shape, FacebookProfile → data → storage → currency → _lv, where each
 * level is a class with its own Parse and ToJson. Parsing the root calls down through each level's
 * static Parse, and ToJson calls down the same chain. So
 * {"_id":7,"data":{"storage":{"currency":{"_lv":3}}}} parses to an object whose
 * data.storage.currency._lv is 3, and it writes back in the same nesting. Every nested field is
 * initialized, so missing levels leave default objects with _lv 0 rather than nulls.
 */
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class FacebookProfile
{
    public string facebookId;
    /// <summary>
    /// Read as an int with AsInt, whereas GiftData and LetterRewards hold _id as a string.
    /// </summary>
    public int _id;
    public FacebookProfileData data = new FacebookProfileData { };

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["facebookId"] = facebookId;
        _root["_id"] = _id;
        _root["data"] = data.ToJson();
        return _root;
    }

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
        if (N["_id"] != null)
        {
            _id = N["_id"].AsInt;
        }
        // A present data key replaces the initialized default with a fresh parse, so nested fields
        // absent from it fall back to their defaults.
        if (N["data"] != null)
        {
            data = FacebookProfileData.Parse(N["data"]);
        }
    }

    public static FacebookProfile Parse(SimpleJSON.JSONNode N)
    {
        FacebookProfile _v = new FacebookProfile { };
        _v._Parse(N);
        return _v;
    }
}



[System.Serializable]
public class FacebookProfileData
{
    public FacebookProfileStorage storage = new FacebookProfileStorage { };

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["storage"] = storage.ToJson();
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["storage"] != null)
        {
            storage = FacebookProfileStorage.Parse(N["storage"]);
        }
    }

    public static FacebookProfileData Parse(SimpleJSON.JSONNode N)
    {
        FacebookProfileData _v = new FacebookProfileData { };
        _v._Parse(N);
        return _v;
    }
}



[System.Serializable]
public class FacebookProfileLv
{
    /// <summary>
    /// The only value in the chain; it stays 0 when any level above it is missing.
    /// </summary>
    public int _lv;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["_lv"] = _lv;
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["_lv"] != null)
        {
            _lv = N["_lv"].AsInt;
        }
    }

    public static FacebookProfileLv Parse(SimpleJSON.JSONNode N)
    {
        FacebookProfileLv _v = new FacebookProfileLv { };
        _v._Parse(N);
        return _v;
    }

}



[System.Serializable]
public class FacebookProfileStorage
{
    public FacebookProfileLv currency = new FacebookProfileLv { };

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["currency"] = currency.ToJson();
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["currency"] != null)
        {
            currency = FacebookProfileLv.Parse(N["currency"]);
        }
    }

    public static FacebookProfileStorage Parse(SimpleJSON.JSONNode N)
    {
        FacebookProfileStorage _v = new FacebookProfileStorage { };
        _v._Parse(N);
        return _v;
    }
}
