/*
 * Models a reward letter: LetterRewards carries metadata, a string-to-int content map and a
 * LetterRewardInfo holding three strings. Parsing goes through each type's static Parse, which
 * overwrites only the keys present. ToJson rebuilds the same shape, serializing info through
 * LetterRewardInfo.ToJson.
 */
using System.Collections.Generic;
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class LetterRewardInfo
{
    public string title;
    public string message;
    public string code;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["title"] = title;
        _root["message"] = message;
        _root["code"] = code;
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["title"] != null)
        {
            title = N["title"].Value;
        }
        if (N["message"] != null)
        {
            message = N["message"].Value;
        }
        if (N["code"] != null)
        {
            code = N["code"].Value;
        }
    }

    public static LetterRewardInfo Parse(SimpleJSON.JSONNode N)
    {
        LetterRewardInfo _v = new LetterRewardInfo { };
        _v._Parse(N);
        return _v;
    }
}

[System.Serializable]
public class LetterRewards
{
    /// <summary>
    /// Filled from the entries of the content object; ToJson writes them back in the dictionary's
    /// enumeration order.
    /// </summary>
    public Dictionary<string, int> content = new Dictionary<string, int>();
    public string _id;
    public string updatedAt;
    public string createdAt;
    public int playerId;
    /// <summary>
    /// Has no initializer and is set only when the input has an info key. Because ToJson calls
    /// info.ToJson, info must be assigned before ToJson runs.
    /// </summary>
    public LetterRewardInfo info;
    public int type;
    public int status;
    public int __v;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["_id"] = _id;
        _root["updatedAt"] = updatedAt;
        _root["createdAt"] = createdAt;
        _root["playerId"] = playerId;
        _root["content"] = new SimpleJSON.JSONObject();
        foreach (var _kv in this.content)
        {
            _root["content"][_kv.Key] = _kv.Value;
        }
        _root["info"] = info.ToJson();
        _root["type"] = type;
        _root["status"] = status;
        _root["__v"] = __v;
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
        if (N["playerId"] != null)
        {
            playerId = N["playerId"].AsInt;
        }
        // The map is replaced before the loop, so entries from an earlier parse never remain.
        if (N["content"] != null)
        {
            content = new Dictionary<string, int> { };
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> _kv in N["content"])
            {
                // Entries with an empty key or a null value are dropped; for example,
                // {"a":3,"":5,"b":null} gives a map holding only a→3. A SimpleJSON object has
                // unique keys, so Add never meets a duplicate.
                if (string.IsNullOrEmpty(_kv.Key) || _kv.Value == null)
                {
                    continue;
                }
                content.Add(_kv.Key, _kv.Value.AsInt);
            }
        }
        if (N["info"] != null)
        {
            info = LetterRewardInfo.Parse(N["info"]);
        }
        if (N["type"] != null)
        {
            type = N["type"].AsInt;
        }
        if (N["status"] != null)
        {
            status = N["status"].AsInt;
        }
        if (N["__v"] != null)
        {
            __v = N["__v"].AsInt;
        }
    }

    public static LetterRewards Parse(SimpleJSON.JSONNode N)
    {
        LetterRewards _v = new LetterRewards { };
        _v._Parse(N);
        return _v;
    }


}
