/*
 * Describes a POST to "/leaderboard/fetch" carrying two integers, activityId and stage. ToJson
 * writes both keys every time, while _Parse copies only the keys that are present, so passing an
 * object through ToJson and then Parse keeps both values.
 */
using SimpleJSON;


public class C2SGetLeaderboard : C2SBaseProtocol
{
    private readonly	string	protocol = "/leaderboard/fetch";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "GetLeaderboard";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public int activityId;
    public int stage;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["activityId"] = this.activityId;
            o["stage"] = this.stage;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // For a missing key SimpleJSON returns a placeholder that compares equal to null, so an
        // absent key leaves the field at its default of 0.
        if (N["activityId"] != null)
        {
            this.activityId = N["activityId"].AsInt;
        }
        if (N["stage"] != null)
        {
            this.stage = N["stage"].AsInt;
        }
    }

    public static C2SGetLeaderboard Parse(JSONNode N)
    {
        C2SGetLeaderboard n = new C2SGetLeaderboard();
        n._Parse(N);
        return n;
    }
}
