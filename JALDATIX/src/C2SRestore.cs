using SimpleJSON;


/// <summary>
/// GET request for "/payment/restore". It has no parameters, so ToJson always yields an empty
/// object.
/// </summary>
public class C2SRestore : C2SBaseProtocol
{
    private readonly	string	protocol = "/payment/restore";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "Restore";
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

    /// <summary>
    /// This message has no fields, so the node is ignored whether it is null or not.
    /// </summary>
    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
    }

    public static C2SRestore Parse(JSONNode N)
    {
        C2SRestore n = new C2SRestore();
        n._Parse(N);
        return n;
    }
}
