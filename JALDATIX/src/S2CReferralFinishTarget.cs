/*
 * Holds the reply to the referral stage-finish call. Parse reads errno and errmsg from the top
 * level of the reply, and ToJson writes them back with an empty "data" object. Data declares no
 * fields, so the reply's "data" node is found but never read.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CReferralFinishTarget : S2CBaseProtocol
{
    private readonly string protocol = "/referral/finishstage";
    private readonly string protocolName = "ReferralFinishTarget";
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

    public static S2CReferralFinishTarget Parse (string json)
    {
        // data is always a new empty Data, so callers never see it null. When JSON.Parse yields
        // null, the default errno and errmsg are returned.
        S2CReferralFinishTarget struct2 = new S2CReferralFinishTarget ();
        JSONNode _retNode = null;
        JSONNode _node;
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
