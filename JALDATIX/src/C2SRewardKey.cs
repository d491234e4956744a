/*
 * Describes a POST to "/rewardkey/claim" carrying a single string, rewardkey. ToJson writes the
 * field under the same key, and Parse copies it back with Value when the key is present.
 */
using SimpleJSON;


public class C2SRewardKey : C2SBaseProtocol
{
    private readonly	string	protocol = "/rewardkey/claim";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "RewardKey";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public string rewardkey;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["rewardkey"] = this.rewardkey;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // When the key is absent, rewardkey keeps its default, null.
        if (N["rewardkey"] != null)
        {
            this.rewardkey = N["rewardkey"].Value;
        }
    }

    public static C2SRewardKey Parse(JSONNode N)
    {
        C2SRewardKey n = new C2SRewardKey();
        n._Parse(N);
        return n;
    }
}
