/*
 * Pairs a Storage object with a long updatedAt. The value is read with AsLong, so numbers beyond
 * the int range are kept. storage is set only when the input has that key, and ToJson calls
 * storage.ToJson, so storage must be assigned first.
 */
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class ProfileData
{
    public Storage storage;
    public long updatedAt;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["storage"] = storage.ToJson();
        _root["updatedAt"] = updatedAt;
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
            storage = Storage.Parse(N["storage"]);
        }
        if (N["updatedAt"] != null)
        {
            updatedAt = N["updatedAt"].AsLong;
        }
    }

    public static ProfileData Parse(SimpleJSON.JSONNode N)
    {
        ProfileData _v = new ProfileData { };
        _v._Parse(N);
        return _v;
    }
}
