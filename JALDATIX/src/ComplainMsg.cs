/*
 * Models a stored complaint record as a Serializable class. It holds the user's message and any
 * reply, contact and device details, timestamps and server bookkeeping values. ToJson writes all
 * twenty fields on every call. _Parse copies back each key that is present, choosing Value, AsInt,
 * AsFloat or AsLong by field type. Parse wraps this for callers by creating a fresh instance
 * first.
 */
using System;
using SimpleJSON;

[Serializable]
public class ComplainMsg
{
	/// <summary>
	/// _id, _serverDate and _svrTs use their JSON key names exactly. Renaming a field therefore
	/// also requires changing the key strings in both ToJson and _Parse.
	/// </summary>
	public string _id;
	public string updateAt;
	public string createdAt;
	public string user_message;
	public string reply_message;
	public string PT;
	public string email;
	/// <summary>
	/// IAP is a float, so a value such as 0.1 is stored as the nearest float rather than exactly.
	/// </summary>
	public float IAP;
	public string LevelId;
	public string FBID;
	public string FBName;
	public string DeviceModule;
	public string OSVersion;
	public string CPU;
	/// <summary>
	/// MemorySize is a string here and is read with Value, so a numeric JSON value arrives as its
	/// text, such as "4096".
	/// </summary>
	public string MemorySize;
	public int sourceType;
	public string _serverDate;
	/// <summary>
	/// _svrTs is a long read with AsLong, so values beyond the int range are kept.
	/// </summary>
	public long _svrTs;
	public int PID;
	public int __v;

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["_id"] = this._id;
            o["updateAt"] = this.updateAt;
            o["createdAt"] = this.createdAt;
            o["user_message"] = this.user_message;
            o["reply_message"] = this.reply_message;
            o["PT"] = this.PT;
            o["email"] = this.email;
            o["IAP"] = this.IAP;
            o["LevelId"] = this.LevelId;
            o["FBID"] = this.FBID;
            o["FBName"] = this.FBName;
            o["DeviceModule"] = this.DeviceModule;
            o["OSVersion"] = this.OSVersion;
            o["CPU"] = this.CPU;
            o["MemorySize"] = this.MemorySize;
            o["sourceType"] = this.sourceType;
            o["_serverDate"] = this._serverDate;
            o["_svrTs"] = this._svrTs;
            o["PID"] = this.PID;
            o["__v"] = this.__v;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // Every key is optional. Absent keys leave strings null and numbers 0, so a partial record
        // parses without error.
        if (N["_id"] != null)
        {
            this._id = N["_id"].Value;
        }
        if (N["updateAt"] != null)
        {
            this.updateAt = N["updateAt"].Value;
        }
        if (N["createdAt"] != null)
        {
            this.createdAt = N["createdAt"].Value;
        }
        if (N["user_message"] != null)
        {
            this.user_message = N["user_message"].Value;
        }
        if (N["reply_message"] != null)
        {
            this.reply_message = N["reply_message"].Value;
        }
        if (N["PT"] != null)
        {
            this.PT = N["PT"].Value;
        }
        if (N["email"] != null)
        {
            this.email = N["email"].Value;
        }
        if (N["IAP"] != null)
        {
            this.IAP = N["IAP"].AsFloat;
        }
        if (N["LevelId"] != null)
        {
            this.LevelId = N["LevelId"].Value;
        }
        if (N["FBID"] != null)
        {
            this.FBID = N["FBID"].Value;
        }
        if (N["FBName"] != null)
        {
            this.FBName = N["FBName"].Value;
        }
        if (N["DeviceModule"] != null)
        {
            this.DeviceModule = N["DeviceModule"].Value;
        }
        if (N["OSVersion"] != null)
        {
            this.OSVersion = N["OSVersion"].Value;
        }
        if (N["CPU"] != null)
        {
            this.CPU = N["CPU"].Value;
        }
        if (N["MemorySize"] != null)
        {
            this.MemorySize = N["MemorySize"].Value;
        }
        if (N["sourceType"] != null)
        {
            this.sourceType = N["sourceType"].AsInt;
        }
        if (N["_serverDate"] != null)
        {
            this._serverDate = N["_serverDate"].Value;
        }
        if (N["_svrTs"] != null)
        {
            this._svrTs = N["_svrTs"].AsLong;
        }
        if (N["PID"] != null)
        {
            this.PID = N["PID"].AsInt;
        }
        if (N["__v"] != null)
        {
            this.__v = N["__v"].AsInt;
        }
    }

    /// <summary>
    /// Parse(null) yields an instance with every field at its default, since _Parse returns at
    /// once.
    /// </summary>
    public static ComplainMsg Parse(JSONNode N)
    {
        ComplainMsg n = new ComplainMsg();
        n._Parse(N);
        return n;
    }
}
