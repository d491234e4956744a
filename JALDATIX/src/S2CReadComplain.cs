/*
 * Models the reply to marking a complaint as read. Data declares no fields, so only errno and
 * errmsg are kept. Parse reads them from the root, and ToJson writes them back with an empty data
 * object.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.Purchasing;

public class S2CReadComplain : S2CBaseProtocol{
    readonly string protocol = "/user_complain/read";
    readonly string protocolName = "ReadComplain";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    public Data data;

    [System.Serializable]
    public class Data{ 
    }

    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        jSONData["data"] =new JSONObject();


        {
            var _node = jSONData["data"];
            var d = data;
        }

        return jSONData;
   }


    /// <summary>
    /// Always returns an instance with a new Data. Status fields missing from the JSON keep their
    /// defaults.
    /// </summary>
    public static S2CReadComplain Parse(string json){
        S2CReadComplain _parseData = new S2CReadComplain();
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
        // This early exit and the final return give the same result, because Data has nothing to
        // parse.
        if (tmpNode == null) return _parseData;

        return _parseData;
    }
}
