/*
 * Holds the reply to the gift-send call, whose data maps string keys to string values. Parse takes
 * errno and errmsg from the top level and copies every entry of the "data" object as text. ToJson
 * rebuilds the same structure.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class S2CSendGifts : S2CBaseProtocol
{
    private readonly string protocol = "/gift/send";
    private readonly string protocolName = "SendGifts";
	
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

	public Dictionary<string,string> data = new Dictionary<string,string>();

	public JSONNode ToJson ()
    {
        JSONObject _object = new JSONObject ();
        _object ["errno"] = errno;
        _object ["errmsg"] = errmsg;
	_object ["data"] = new JSONObject ();
	if(data != null){
          foreach (KeyValuePair<string,string> _KV in data) {
            _object ["data"] [_KV.Key] = _KV.Value;
          }
	}
	return _object;
    }

    public static S2CSendGifts Parse (string json)
    {
        S2CSendGifts struct2 = new S2CSendGifts ();
        JSONNode _retNode = null;
        JSONNode _node;
	_node = null;
	_retNode = JSON.Parse (json);
        // _node points at the reply itself, so _node["data"] is the gift map.
        _node = _retNode;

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

	if (_node ["data"] != null){
		struct2.data = new Dictionary<string,string>();
		foreach (KeyValuePair<string, JSONNode> _JKV in _node["data"]) {
			// Skips empty keys and null values and stores each value's text, so
			// {"data":{"to":"42"}} gives data["to"] == "42". Without "data", the initial empty
			// dictionary is kept.
			if (!string.IsNullOrEmpty(_JKV.Key) && _JKV.Value != null)
				struct2.data.Add( _JKV.Key, _JKV.Value.Value);
		}
	}
	return struct2;
    }
}
