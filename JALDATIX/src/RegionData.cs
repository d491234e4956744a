/*
 * A region record converted to and from SimpleJSON: four string fields are read via Value and
 * latitude via AsFloat, and ToJson writes the same five keys back. Parse starts from defaults, so
 * an absent key leaves its string null and latitude 0.
 */
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class RegionData
{
    public string ip;
    public string country_code;
    public string country_name;
    public string time_zone;
    public float latitude;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["ip"] = ip;
        _root["country_code"] = country_code;
        _root["country_name"] = country_name;
        _root["time_zone"] = time_zone;
        _root["latitude"] = latitude;
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["ip"] != null)
        {
            ip = N["ip"].Value;
        }
        if (N["country_code"] != null)
        {
            country_code = N["country_code"].Value;
        }
        if (N["country_name"] != null)
        {
            country_name = N["country_name"].Value;
        }
        if (N["time_zone"] != null)
        {
            time_zone = N["time_zone"].Value;
        }
        if (N["latitude"] != null)
        {
            // AsFloat narrows the parsed number to float, so a latitude such as 12.3456789 may
            // come back with fewer significant digits.
            latitude = N["latitude"].AsFloat;
        }
    }

    public static RegionData Parse(SimpleJSON.JSONNode N)
    {
        RegionData _v = new RegionData { };
        _v._Parse(N);
        return _v;
    }
}
