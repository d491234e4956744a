/*
 * Holds one gift record and its content, parsed from and written back to SimpleJSON nodes.
 * GiftData.Parse starts from defaults and overwrites only the keys present, passing the nested
 * content object to GiftContentData.Parse. ToJson writes every field back, including content
 * through its own ToJson.
 */
using System;
using LitJson;
using SimpleJSON;

/// <summary>
/// Carries only an integer amount; a missing key leaves it at 0.
/// </summary>
[System.Serializable]
public class GiftContentData
{
    public int amount;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["amount"] = amount;
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["amount"] != null)
        {
            amount = N["amount"].AsInt;
        }
    }

    public static GiftContentData Parse(SimpleJSON.JSONNode N)
    {
        GiftContentData _v = new GiftContentData { };
        _v._Parse(N);
        return _v;
    }

}

[System.Serializable]
public class GiftData
{
    public string _id;
    public string updatedAt;
    public string createdAt;
    public string from;
    public string to;
    public int status;
    public string expire;
    /// <summary>
    /// Defaults to -1 rather than 0, so a gift whose JSON lacks type can be told apart from one
    /// whose type is 0.
    /// </summary>
    public int type = -1;
    public int __v;
    public bool ask;
    public string name;
    /// <summary>
    /// Initialized so that ToJson can call content.ToJson even when the input had no content key.
    /// </summary>
    public GiftContentData content = new GiftContentData { };

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["_id"] = _id;
        _root["updatedAt"] = updatedAt;
        _root["createdAt"] = createdAt;
        _root["from"] = from;
        _root["to"] = to;
        _root["status"] = status;
        _root["expire"] = expire;
        _root["type"] = type;
        _root["__v"] = __v;
        _root["ask"] = ask;
        _root["name"] = name;
        _root["content"] = content.ToJson();
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["_id"] != null)
        {
            _id = N["_id"].Value;
        }
        if (N["updatedAt"] != null)
        {
            updatedAt = N["updatedAt"].Value;
        }
        if (N["createdAt"] != null)
        {
            createdAt = N["createdAt"].Value;
        }
        if (N["from"] != null)
        {
            from = N["from"].Value;
        }
        if (N["to"] != null)
        {
            to = N["to"].Value;
        }
        if (N["status"] != null)
        {
            status = N["status"].AsInt;
        }
        if (N["expire"] != null)
        {
            expire = N["expire"].Value;
        }
        if (N["type"] != null)
        {
            type = N["type"].AsInt;
        }
        if (N["__v"] != null)
        {
            __v = N["__v"].AsInt;
        }
        if (N["ask"] != null)
        {
            // Read with AsBool; a missing key leaves false.
            ask = N["ask"].AsBool;
        }
        if (N["name"] != null)
        {
            name = N["name"].Value;
        }
        if (N["content"] != null)
        {
            content = GiftContentData.Parse(N["content"]);
        }
    }

    public static GiftData Parse(SimpleJSON.JSONNode N)
    {
        GiftData _v = new GiftData { };
        _v._Parse(N);
        return _v;
    }
}
