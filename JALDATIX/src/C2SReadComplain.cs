/*
 * Describes a POST to "/user_complain/read" with an empty body, a sub-path of the "/user_complain"
 * endpoint used by the complaint requests. Parse returns a default instance whatever the input,
 * since _Parse reads no keys.
 */
using SimpleJSON;


public class C2SReadComplain : C2SBaseProtocol
{
    private readonly	string	protocol = "/user_complain/read";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "ReadComplain";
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

    public static C2SReadComplain Parse(JSONNode N)
    {
        C2SReadComplain n = new C2SReadComplain();
        n._Parse(N);
        return n;
    }
}
