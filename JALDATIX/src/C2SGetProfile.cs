/*
 * Describes a GET request to "/profile/get" with an empty body. The "/profile/create" and
 * "/profile/list" requests use POST, but this one returns HttpType.GET. The parse path ignores its
 * input and returns a default instance.
 */
using SimpleJSON;


public class C2SGetProfile : C2SBaseProtocol
{
    private readonly	string	protocol = "/profile/get";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "GetProfile";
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

    public static C2SGetProfile Parse(JSONNode N)
    {
        C2SGetProfile n = new C2SGetProfile();
        n._Parse(N);
        return n;
    }
}
