/*
 * Holds the reply to the profile upload call. Parse reads errno and errmsg from the top level and
 * updatedAt from the "data" object. ToJson writes the same three values back, with updatedAt
 * nested under "data".
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CUploadProfile : S2CBaseProtocol
{
    private readonly string protocol = "/profile/update";
    private readonly string protocolName = "UploadProfile";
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
            _object ["data"] ["updatedAt"] = data.updatedAt;
	}
	return _object;
    }

    public static S2CUploadProfile Parse (string json)
    {
        S2CUploadProfile struct2 = new S2CUploadProfile ();
        JSONNode _retNode = null;
        JSONNode _node;
	struct2.data = new Data();
	_node = null;
	if (struct2.data !=null){
	// updatedAt starts at 0 and stays 0 when the reply or its "data" node is missing. So
	// {"data":{"updatedAt":1700}} gives 1700, while {"errno":0} gives 0.
	struct2.data.updatedAt = 0;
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

	if (_node ["updatedAt"] != null){
		struct2.data.updatedAt = _node ["updatedAt"].AsLong;
	}
	return struct2;
    }

    [Serializable]
    public class Data
    {
	public long updatedAt;

    }
}
