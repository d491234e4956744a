/*
 * Describes the POST to "/session/login" that carries the client's identity and device details.
 * These are tokens and ids from Facebook and Apple, a device id, a checksum, platform and client
 * version numbers, an adid and a getProfile flag. ToJson writes all nine fields on every call,
 * whether or not they were set. _Parse reads back each key that is present, using Value for the
 * strings, AsInt for the integers and AsBool for getProfile.
 */
using SimpleJSON;


public class C2SLogin : C2SBaseProtocol
{
    private readonly	string	protocol = "/session/login";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "Login";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public string facebookToken;
    public string facebookId;
    public string deviceId;
    public string checksum;
    public int platform;
    public string adid;
    /// <summary>
    /// Sent as a JSON boolean and read back with AsBool.
    /// </summary>
    public bool getProfile;
    public int clientVersion;
    public string appleId;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["facebookToken"] = this.facebookToken;
            o["facebookId"] = this.facebookId;
            o["deviceId"] = this.deviceId;
            o["checksum"] = this.checksum;
            o["platform"] = this.platform;
            o["adid"] = this.adid;
            o["getProfile"] = this.getProfile;
            o["clientVersion"] = this.clientVersion;
            o["appleId"] = this.appleId;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // Each key is checked separately. A node with only some keys updates only those fields and
        // leaves the rest at null, 0 or false.
        if (N["facebookToken"] != null)
        {
            this.facebookToken = N["facebookToken"].Value;
        }
        if (N["facebookId"] != null)
        {
            this.facebookId = N["facebookId"].Value;
        }
        if (N["deviceId"] != null)
        {
            this.deviceId = N["deviceId"].Value;
        }
        if (N["checksum"] != null)
        {
            this.checksum = N["checksum"].Value;
        }
        if (N["platform"] != null)
        {
            this.platform = N["platform"].AsInt;
        }
        if (N["adid"] != null)
        {
            this.adid = N["adid"].Value;
        }
        if (N["getProfile"] != null)
        {
            this.getProfile = N["getProfile"].AsBool;
        }
        if (N["clientVersion"] != null)
        {
            this.clientVersion = N["clientVersion"].AsInt;
        }
        if (N["appleId"] != null)
        {
            this.appleId = N["appleId"].Value;
        }
    }

    public static C2SLogin Parse(JSONNode N)
    {
        C2SLogin n = new C2SLogin();
        n._Parse(N);
        return n;
    }
}
