/*
 * Describes a POST to "/referral/finishstage" carrying one integer, stageId. ToJson writes it
 * under the "stageId" key, and Parse reads it back with AsInt.
 */
using SimpleJSON;


public class C2SReferralFinishTarget : C2SBaseProtocol
{
    private readonly	string	protocol = "/referral/finishstage";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "ReferralFinishTarget";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public int stageId;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
            o["stageId"] = this.stageId;
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        // A missing "stageId" key leaves stageId at 0, the same value that an unset field would
        // send.
        if (N["stageId"] != null)
        {
            this.stageId = N["stageId"].AsInt;
        }
    }

    public static C2SReferralFinishTarget Parse(JSONNode N)
    {
        C2SReferralFinishTarget n = new C2SReferralFinishTarget();
        n._Parse(N);
        return n;
    }
}
