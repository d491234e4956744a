/*
 * Describes a POST to "/leaderboard/update" that reports a score for a given activity and stage,
 * along with a Facebook display name. It shares activityId and stage with the "/leaderboard/fetch"
 * request and adds score and facebookName. ToJson writes all four keys, and _Parse reads each one
 * that is present.
 */
using SimpleJSON;


public class C2SUpdateLeaderboard : C2SBaseProtocol
{
    private readonly	string	protocol = "/leaderboard/update";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "UpdateLeaderboard";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public int activityId;
    public int stage;
    public int score;
    public string facebookName;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["activityId"] = this.activityId;
            o["stage"] = this.stage;
            o["score"] = this.score;
            o["facebookName"] = this.facebookName;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["activityId"] != null)
        {
            this.activityId = N["activityId"].AsInt;
        }
        if (N["stage"] != null)
        {
            this.stage = N["stage"].AsInt;
        }
        // score is read with AsInt, so it is limited to the 32-bit int range.
        if (N["score"] != null)
        {
            this.score = N["score"].AsInt;
        }
        if (N["facebookName"] != null)
        {
            this.facebookName = N["facebookName"].Value;
        }
    }

    public static C2SUpdateLeaderboard Parse(JSONNode N)
    {
        C2SUpdateLeaderboard n = new C2SUpdateLeaderboard();
        n._Parse(N);
        return n;
    }
}
