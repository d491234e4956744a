/*
 * Describes a POST to "/likeus" with an empty JSON body. Only the path and the HTTP method
 * distinguish it. ToJson and Parse follow the same shape as the other field-less requests and
 * carry no data.
 */
using SimpleJSON;


public class C2SLikeUs : C2SBaseProtocol
{
    private readonly	string	protocol = "/likeus";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "LikeUs";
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

    public static C2SLikeUs Parse(JSONNode N)
    {
        C2SLikeUs n = new C2SLikeUs();
        n._Parse(N);
        return n;
    }
}
