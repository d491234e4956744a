/*
 * Holds one claim entry, an id string and a status flag, and is marked Serializable. ToJson writes
 * both keys. Parse builds an instance and copies each key that is present, so a missing status
 * stays false.
 */
using System;
using SimpleJSON;

[Serializable]
public class ClaimRrwards
{
	public string id;
	public bool status;

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["id"] = this.id;
            o["status"] = this.status;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["id"] != null)
        {
            this.id = N["id"].Value;
        }
        if (N["status"] != null)
        {
            this.status = N["status"].AsBool;
        }
    }

    public static ClaimRrwards Parse(JSONNode N)
    {
        ClaimRrwards n = new ClaimRrwards();
        n._Parse(N);
        return n;
    }
}
