/*
 * Holds three POST request descriptions: a full profile upload to "/profile/update", a delta
 * upload to "/profile/update_delta" and a payment check to "/payment/verifyandfulfill". The two
 * profile classes carry no fields of their own, so ToJson returns an empty object and Parse
 * returns a default instance. The payment class sends store, platform, transaction, product,
 * receipt, signature and level values, and its _Parse restores each key that is present.
 */
using SimpleJSON;


public class C2SUploadProfile : C2SBaseProtocol
{
    private readonly	string	protocol = "/profile/update";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "UploadProfile";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
    }

    public static C2SUploadProfile Parse(JSONNode N)
    {
        C2SUploadProfile n = new C2SUploadProfile();
        n._Parse(N);
        return n;
    }
}


/// <summary>
/// Differs from C2SUploadProfile only in its path and ProtocolName. Both return POST and an empty
/// JSON object.
/// </summary>
public class C2SUploadProfileDelta : C2SBaseProtocol
{
    private readonly	string	protocol = "/profile/update_delta";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "UploadProfileDelta";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
    }

    public static C2SUploadProfileDelta Parse(JSONNode N)
    {
        C2SUploadProfileDelta n = new C2SUploadProfileDelta();
        n._Parse(N);
        return n;
    }
}


public class C2SVerifyFulfilled : C2SBaseProtocol
{
    private readonly	string	protocol = "/payment/verifyandfulfill";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "VerifyFulfilled";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public int shopType;
    public int platform;
    public string transactionId;
    public string productId;
    /// <summary>
    /// receipt and signature are carried as opaque strings; this class does not decode or check
    /// them.
    /// </summary>
    public string receipt;
    public string signature;
    public int levelid;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["shopType"] = this.shopType;
            o["platform"] = this.platform;
            o["transactionId"] = this.transactionId;
            o["productId"] = this.productId;
            o["receipt"] = this.receipt;
            o["signature"] = this.signature;
            // The key is lower-case "levelid", unlike the "LevelId" key used by the complaint
            // types. JSON object keys are case-sensitive, so the two are different keys.
            o["levelid"] = this.levelid;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // shopType, platform and levelid go through AsInt, and the four strings go through Value.
        // A missing key leaves null for strings and 0 for integers.
        if (N["shopType"] != null)
        {
            this.shopType = N["shopType"].AsInt;
        }
        if (N["platform"] != null)
        {
            this.platform = N["platform"].AsInt;
        }
        if (N["transactionId"] != null)
        {
            this.transactionId = N["transactionId"].Value;
        }
        if (N["productId"] != null)
        {
            this.productId = N["productId"].Value;
        }
        if (N["receipt"] != null)
        {
            this.receipt = N["receipt"].Value;
        }
        if (N["signature"] != null)
        {
            this.signature = N["signature"].Value;
        }
        if (N["levelid"] != null)
        {
            this.levelid = N["levelid"].AsInt;
        }
    }

    /// <summary>
    /// Parse(null) returns an instance with every field at its default.
    /// </summary>
    public static C2SVerifyFulfilled Parse(JSONNode N)
    {
        C2SVerifyFulfilled n = new C2SVerifyFulfilled();
        n._Parse(N);
        return n;
    }
}
