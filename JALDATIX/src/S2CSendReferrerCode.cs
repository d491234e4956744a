/*
 * Holds the reply to the call that records a referrer code. Parse keeps only errno and errmsg from
 * the top-level keys, because Data declares nothing to read. ToJson writes them out with an empty
 * "data" object.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CSendReferrerCode : S2CBaseProtocol
{
    private readonly string protocol = "/referral/recordreferrer";
    private readonly string protocolName = "SendReferrerCode";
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

    public static S2CSendReferrerCode Parse (string json)
    {
        S2CSendReferrerCode struct2 = new S2CSendReferrerCode ();
        JSONNode _retNode = null;
        JSONNode _node;
	// data always starts as an empty Data, so it is non-null even when JSON.Parse yields null. In
	// that case errno and errmsg keep their defaults.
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
