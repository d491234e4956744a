/*
 * Holds the reply to the leaderboard update call. Parse copies errno and errmsg from the reply's
 * top level and ignores the "data" node, since Data has no fields. ToJson emits those two values
 * with an empty "data" object.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CUpdateLeaderboard : S2CBaseProtocol
{
    private readonly string protocol = "/leaderboard/update";
    private readonly string protocolName = "UpdateLeaderboard";
	public Data data;
	
    public override string Protocol
    {
        get
        {
            return protocol;
        }
    }

    public override string ProtocolName
    {
        get
        {
            return protocolName;
        }
    }

	public JSONNode ToJson ()
    {
        JSONObject _object = new JSONObject ();
        _object ["errno"] = errno;
        _object ["errmsg"] = errmsg;
	_object ["data"] = new JSONObject ();
	if(data != null){
	}
	return _object;
    }

    public static S2CUpdateLeaderboard Parse (string json)
    {
        S2CUpdateLeaderboard struct2 = new S2CUpdateLeaderboard ();
        JSONNode _retNode = null;
        JSONNode _node;
	// A fresh Data is assigned up front, so data is never null for callers. If JSON.Parse yields
	// null, errno and errmsg keep their defaults.
	struct2.data = new Data();
        _node = null;
	if (struct2.data !=null){
	}
        _retNode = JSON.Parse (json);
        if (_retNode != null){ _node = _retNode ["data"];
        }

        if (_retNode != null) {
            if (_retNode ["errno"] != null) {
                    struct2.errno = _retNode ["errno"].AsInt;
                }
                if (_retNode ["errmsg"] != null) {
                    struct2.errmsg = _retNode ["errmsg"].Value;
                }
        }
        if (_node == null) {
            return struct2;
        }
	return struct2;
    }

    [Serializable]
    public class Data
    {
	    public Data()
	    {
	    }

    }
}
