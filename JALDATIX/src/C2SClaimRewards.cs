/*
 * Builds and reads the body of the v2 reward-claim POST request, which is a JSON object holding
 * one array of reward ID strings. Parse creates an instance and fills it through _Parse.
 */
using System.Collections.Generic;

using SimpleJSON;

// POST /reward/claim/v2
// {
//   "rewardIds": [
//     "123", "456"
//   ]
// }
public class C2SClaimRewards : C2SBaseProtocol
{

	private readonly string protocol		= "/reward/claim/v2";
	private readonly string protocolName	= "ClaimRewards";

    public List<string> rewardIds = new List<string>();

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

		N[ "rewardIds" ] = new JSONArray();
		for ( int i = 0; i < rewardIds.Count; i++ )
		{
			// Appending with index -1 keeps the IDs in list order, and duplicates are sent as
			// given.
			N[ "rewardIds" ][ -1 ] = rewardIds[ i ];
		}

		return N;
	}

	protected virtual void _Parse( JSONNode N )
    {
        if ( N == null )
            return;

		if ( N[ "rewardIds" ] != null )
		{
			rewardIds = new List< string >();
			JSONArray TmpJsonArray = N[ "rewardIds" ].AsArray;
			if ( TmpJsonArray != null )
			{
				for ( int i = 0; i < TmpJsonArray.Count; i++ )
				{
					if ( TmpJsonArray[ i ] == null )
						continue;

					// Value takes each element's string form, so numeric entries are stored as
					// text.
					rewardIds.Add( TmpJsonArray[ i ].Value );
				}
			}
		}
	}

	public static C2SClaimRewards Parse( JSONNode N )
    {
		C2SClaimRewards R = new C2SClaimRewards();
		R._Parse( N );
        return R;
    }
}
