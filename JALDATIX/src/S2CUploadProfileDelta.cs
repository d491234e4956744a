/*
 * Holds the reply to the partial profile upload. It has the same shape as the full upload: errno
 * and errmsg at the top level, and a long updatedAt inside "data". Parse reads these values and
 * ToJson writes them back.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class S2CUploadProfileDelta : S2CBaseProtocol
{
    private readonly string protocol = "/profile/update_delta";
    private readonly string protocolName = "UploadProfileDelta";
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

    public static S2CUploadProfileDelta Parse (string json)
    {
        S2CUploadProfileDelta struct2 = new S2CUploadProfileDelta ();
        JSONNode _retNode = null;
        JSONNode _node;
	struct2.data = new Data();
	_node = null;
	if (struct2.data !=null){
	// updatedAt defaults to 0 and is overwritten only when the "data" node has an updatedAt key.
	// For example, {"data":{"updatedAt":12}} gives 12, and a reply without "data" leaves 0.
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
