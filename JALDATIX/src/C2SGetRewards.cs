/*
 * Describes a GET request to "/reward" with no body. ToJson returns a new empty JSONObject on
 * every call. Parse returns a new default instance whatever node it receives, null included.
 */
using SimpleJSON;


public class C2SGetRewards : C2SBaseProtocol
{
    private readonly	string	protocol = "/reward";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "GetRewards";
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

    public static C2SGetRewards Parse(JSONNode N)
    {
        C2SGetRewards n = new C2SGetRewards();
        n._Parse(N);
        return n;
    }
}
