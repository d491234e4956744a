/*
 * Describes the client request that creates a profile: a POST to "/profile/create" with an empty
 * JSON body. Parse builds a fresh instance and runs _Parse on it, which has no fields to read, so
 * any input content is ignored.
 */
using SimpleJSON;


public class C2SCreateProfile : C2SBaseProtocol
{
    private readonly	string	protocol = "/profile/create";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "CreateProfile";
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

    public static C2SCreateProfile Parse(JSONNode N)
    {
        C2SCreateProfile n = new C2SCreateProfile();
        n._Parse(N);
        return n;
    }
}
