/*
 * Holds the reply to the payment restore call. Parse fills errno and errmsg from the top-level
 * keys and reads nothing else, because Data has no fields. ToJson rebuilds errno, errmsg and an
 * empty "data" object.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CRestore : S2CBaseProtocol
{
    private readonly string protocol = "/payment/restore";
    private readonly string protocolName = "Restore";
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

    public static S2CRestore Parse (string json)
    {
        S2CRestore struct2 = new S2CRestore ();
        JSONNode _retNode = null;
        JSONNode _node;
	// data is created before parsing, so it is non-null even when JSON.Parse yields null. A
	// missing errno or errmsg keeps its default.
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
