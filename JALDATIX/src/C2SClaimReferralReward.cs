/*
 * Builds and reads the body of the referral reward claim POST request. ToJson writes the rewards
 * as a JSON array, each entry produced by its own ToJson, and adds the rewardGems integer. Parse
 * creates a new instance and fills it through _Parse.
 */
using System.Collections.Generic;

using SimpleJSON;

// Request
// POST /referral/claimrewards
// {
//		"rewards" : [
// 				{ "rewardId" : "101", "friendnames" : [ ... ] }
//		],
//		"rewardGems" : 100
// }
public class C2SClaimReferralReward : C2SBaseProtocol
{
	private readonly string	protocol		= "/referral/claimrewards";
	private readonly string	protocolName	= "ClaimReferralReward";

	public List< ReferralRewardData > rewards = new List< ReferralRewardData >();
    public int rewardGems;

    public override string Protocol
    {
        get { return protocol; }
    }

    public override string ProtocolName
    {
		get { return protocolName; }
    }

    public override HttpType GetHttpType()
    {
		return HttpType.POST;
    }

	public JSONNode ToJson()
	{
		JSONObject N = new JSONObject();

		N[ "rewards" ] = new JSONArray();
		for ( int i = 0; i < rewards.Count; i++ )
		{
			// Index -1 on a SimpleJSON array appends, so entries keep list order, and an empty
			// list still gives an empty array.
			N[ "rewards" ][ -1 ] = rewards[ i ].ToJson();
		}

		N[ "rewardGems" ] = rewardGems;

		return N;
	}

	protected virtual void _Parse( JSONNode N )
    {
        if ( N == null )
            return;

		// A missing key keeps the field initializer, while a present key replaces the whole list
		// and null entries are skipped.
		if ( N[ "rewards" ] != null )
		{
			rewards = new List< ReferralRewardData >();
			JSONArray TmpJsonArray = N[ "rewards" ].AsArray;
			if ( TmpJsonArray != null )
			{
				for ( int i = 0; i < TmpJsonArray.Count; i++ )
				{
					if ( TmpJsonArray[ i ] == null )
						continue;

					rewards.Add( ReferralRewardData.Parse( TmpJsonArray[ i ] ) );
				}
			}
		}
		if ( N[ "rewardGems" ] != null )
			rewardGems = N[ "rewardGems" ].AsInt;
	}

	public static C2SClaimReferralReward Parse( JSONNode N )
    {
		C2SClaimReferralReward R = new C2SClaimReferralReward();
		R._Parse( N );
        return R;
    }
}
