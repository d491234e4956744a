/*
 * Holds the reply to the reward-key claim, whose data maps string keys to integer amounts. Parse
 * reads errno and errmsg from the top level and copies each entry of the "data" object into the
 * dictionary. ToJson writes the same shape back.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class S2CRewardKey : S2CBaseProtocol
{
    private readonly string protocol = "/rewardkey/claim";
    private readonly string protocolName = "RewardKey";
	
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

	public Dictionary<string,int> data = new Dictionary<string,int>();

	public JSONNode ToJson ()
    {
        JSONObject _object = new JSONObject ();
        _object ["errno"] = errno;
        _object ["errmsg"] = errmsg;
	_object ["data"] = new JSONObject ();
	if(data != null){
          foreach (KeyValuePair<string,int> _KV in data) {
            _object ["data"] [_KV.Key] = _KV.Value;
          }
	}
	return _object;
    }

    public static S2CRewardKey Parse (string json)
    {
        S2CRewardKey struct2 = new S2CRewardKey ();
        JSONNode _retNode = null;
        JSONNode _node;
	_node = null;
	_retNode = JSON.Parse (json);
        // _node is the whole reply here, so _node["data"] is the map itself.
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
		struct2.data = new Dictionary<string,int>();
		foreach (KeyValuePair<string, JSONNode> _JKV in _node["data"]) {
			// Entries with an empty key or a null value are skipped, so {"data":{"gold":5}} yields
			// data["gold"] == 5. If "data" is absent, the empty dictionary from the field
			// initializer stays.
			if (!string.IsNullOrEmpty(_JKV.Key) && _JKV.Value != null)
				struct2.data.Add( _JKV.Key, _JKV.Value.AsInt);
		}
	}
	return struct2;
    }
}
