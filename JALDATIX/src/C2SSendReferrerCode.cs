/*
 * Describes a POST to "/referral/recordreferrer" carrying one string, code. ToJson writes it under
 * the "code" key. Parse reads it back with Value only when that key is present and otherwise
 * leaves it null.
 */
using SimpleJSON;


public class C2SSendReferrerCode : C2SBaseProtocol
{
    private readonly	string	protocol = "/referral/recordreferrer";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "SendReferrerCode";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    /// <summary>
    /// Sent exactly as stored; nothing here trims or validates it.
    /// </summary>
    public string code;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["code"] = this.code;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["code"] != null)
        {
            this.code = N["code"].Value;
        }
    }

    public static C2SSendReferrerCode Parse(JSONNode N)
    {
        C2SSendReferrerCode n = new C2SSendReferrerCode();
        n._Parse(N);
        return n;
    }
}
