/*
 * Describes a POST to "/referral/getrewards" with no body fields. Protocol supplies the path and
 * ProtocolName the label, both taken from readonly fields set at construction. GetHttpType picks
 * POST, and ToJson yields an empty object.
 */
using SimpleJSON;


public class C2SGetReferralRewardList : C2SBaseProtocol
{
    private readonly	string	protocol = "/referral/getrewards";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "GetReferralRewardList";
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

    public static C2SGetReferralRewardList Parse(JSONNode N)
    {
        C2SGetReferralRewardList n = new C2SGetReferralRewardList();
        n._Parse(N);
        return n;
    }
}
