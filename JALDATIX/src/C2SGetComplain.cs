/*
 * Describes a GET request to "/user_complain" that carries no body fields, so ToJson returns an
 * empty object. C2SSendComplain uses the same path with POST, so the HTTP method is what separates
 * the two requests.
 */
using SimpleJSON;


public class C2SGetComplain : C2SBaseProtocol
{
    private readonly	string	protocol = "/user_complain";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "GetComplain";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

	public override HttpType GetHttpType()
	{
		return HttpType.GET;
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

    public static C2SGetComplain Parse(JSONNode N)
    {
        C2SGetComplain n = new C2SGetComplain();
        n._Parse(N);
        return n;
    }
}
