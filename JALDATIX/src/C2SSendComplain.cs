/*
 * Describes the POST to "/user_complain" that submits a user complaint together with device and
 * account details. ToJson writes all thirteen fields unconditionally. _Parse restores each key
 * that is present, using Value for strings, AsDouble for IAP and AsLong for MemorySize. The
 * ComplainMsg type stores IAP as a float and MemorySize as a string, so values do not map one to
 * one between the two types.
 */
using SimpleJSON;


public class C2SSendComplain : C2SBaseProtocol
{
    private readonly	string	protocol = "/user_complain";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "SendComplain";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public string type;
    public string user_message;
    public string PT;
    public string email;
    /// <summary>
    /// IAP is a double here, and ToJson sends it as a JSON number.
    /// </summary>
    public double IAP;
    public string LevelId;
    public string FBID;
    public string FBName;
    public string DeviceModule;
    public string OSVersion;
    public string CPU;
    public long MemorySize;
    public string locale;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["type"] = this.type;
            o["user_message"] = this.user_message;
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
            o["locale"] = this.locale;
        return o;
    }

    /// <summary>
    /// _Parse is protected virtual, so a subclass can extend which keys are read. Parse always
    /// calls it on a fresh instance.
    /// </summary>
    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // Missing keys leave the matching field untouched, so strings stay null and numbers stay
        // 0.
        if (N["type"] != null)
        {
            this.type = N["type"].Value;
        }
        if (N["user_message"] != null)
        {
            this.user_message = N["user_message"].Value;
        }
        if (N["PT"] != null)
        {
            this.PT = N["PT"].Value;
        }
        if (N["email"] != null)
        {
            this.email = N["email"].Value;
        }
        // AsDouble reads the value independently of the current culture, like the other accessors.
        // For example, "1.5" parses the same on every device.
        if (N["IAP"] != null)
        {
            this.IAP = N["IAP"].AsDouble;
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
            // AsLong keeps values beyond the int range, for example 8589934592, which an int could
            // not hold.
            this.MemorySize = N["MemorySize"].AsLong;
        }
        if (N["locale"] != null)
        {
            this.locale = N["locale"].Value;
        }
    }

    public static C2SSendComplain Parse(JSONNode N)
    {
        C2SSendComplain n = new C2SSendComplain();
        n._Parse(N);
        return n;
    }
}
