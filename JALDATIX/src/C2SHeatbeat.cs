/*
 * Describes a GET request to "/session/heartBeat" that sends no data. The path keeps its mixed
 * case, and ProtocolName is "Heatbeat". Serialization yields an empty object, and parsing ignores
 * its input.
 */
using SimpleJSON;


public class C2SHeatbeat : C2SBaseProtocol
{
    private readonly	string	protocol = "/session/heartBeat";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "Heatbeat";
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

    public static C2SHeatbeat Parse(JSONNode N)
    {
        C2SHeatbeat n = new C2SHeatbeat();
        n._Parse(N);
        return n;
    }
}
