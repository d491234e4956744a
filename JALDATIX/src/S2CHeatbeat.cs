/*
 * Models the heartbeat reply, which carries one long timestamp inside data alongside errno and
 * errmsg. Parse reads the status from the root and the timestamp from data. ToJson writes both
 * back.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.Purchasing;

public class S2CHeatbeat : S2CBaseProtocol{
    readonly string protocol = "/session/heartBeat";
    readonly string protocolName = "Heatbeat";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    public Data data;

    [System.Serializable]
    public class Data{ 
        public long timestamp;
    }

    /// <summary>
    /// data must be non-null because its timestamp is read. Parse always supplies one.
    /// </summary>
    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        jSONData["data"] =new JSONObject();


        {
            var _node = jSONData["data"];
            var d = data;
            _node["timestamp"] = d.timestamp;
        }

        return jSONData;
   }


    public static S2CHeatbeat Parse(string json){
        S2CHeatbeat _parseData = new S2CHeatbeat();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        _parseData.data= new Data();

        {
            var d = (_parseData.data);
        }

        jSONData = JSON.Parse(json);
        if(jSONData!=null)
        tmpNode = jSONData["data"];
        if (jSONData != null)
        {
            if (jSONData["errno"] != null)
            {
                _parseData.errno= jSONData["errno"].AsInt;
            }
            if (jSONData["errmsg"] != null)
            {
                _parseData.errmsg = jSONData["errmsg"].Value;
            }
        }
        // A reply without data keeps timestamp at 0.
        if (tmpNode == null) return _parseData;

        // Example: {"data":{"timestamp":12345}} sets data.timestamp to 12345 via AsLong.
        if (tmpNode["timestamp"] != null)
        {
            
            _parseData.data.timestamp = tmpNode["timestamp"].AsLong;

        }

        return _parseData;
    }
}
