/*
 * Holds the reply to the payment verify-and-fulfil call. Parse reads errno and errmsg from the top
 * level, and iapCount and duplicate from the "data" object. ToJson writes all four back, with the
 * last two under "data".
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CVerifyFulfilled : S2CBaseProtocol
{
    private readonly string protocol = "/payment/verifyandfulfill";
    private readonly string protocolName = "VerifyFulfilled";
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
            _object ["data"] ["iapCount"] = data.iapCount;
            _object ["data"] ["duplicate"] = data.duplicate;
	}
	return _object;
    }

    public static S2CVerifyFulfilled Parse (string json)
    {
        S2CVerifyFulfilled struct2 = new S2CVerifyFulfilled ();
        JSONNode _retNode = null;
        JSONNode _node;
	struct2.data = new Data();
	_node = null;
	// Defaults are iapCount 0 and duplicate false. Each is replaced only when its key is present
	// under "data".
	if (struct2.data !=null){
	struct2.data.iapCount = 0;
	struct2.data.duplicate = false;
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

	// The two keys are read separately, so {"data":{"iapCount":3}} gives iapCount 3 and leaves
	// duplicate false.
	if (_node ["iapCount"] != null){
		struct2.data.iapCount = _node ["iapCount"].AsInt;
	}
	if (_node ["duplicate"] != null){
		struct2.data.duplicate = _node ["duplicate"].AsBool;
	}
	return struct2;
    }

    [Serializable]
    public class Data
    {
	public int iapCount;
	public bool duplicate;

    }
}
