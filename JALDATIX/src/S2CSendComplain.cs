/*
 * Holds the reply to the complaint submission. Only errno and errmsg are taken from the reply,
 * because Data has no fields. ToJson writes those two values plus an empty "data" object.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CSendComplain : S2CBaseProtocol
{
    private readonly string protocol = "/user_complain";
    private readonly string protocolName = "SendComplain";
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

    public static S2CSendComplain Parse (string json)
    {
        S2CSendComplain struct2 = new S2CSendComplain ();
        JSONNode _retNode = null;
        JSONNode _node;
	// data is set to a new Data before parsing, so it is never null. A reply that JSON.Parse turns
	// into null leaves errno and errmsg at their defaults.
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
