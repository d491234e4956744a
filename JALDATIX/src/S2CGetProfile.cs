/*
 * Models the profile fetch reply: a Storage object and an updatedAt number inside data, plus errno
 * and errmsg. Parse reads data.storage through Storage.Parse and data.updatedAt as a long. ToJson
 * writes both back through Storage.ToJson.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.Purchasing;

public class S2CGetProfile : S2CBaseProtocol{
    readonly string protocol = "/profile/get";
    readonly string protocolName = "GetProfile";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    public Data data;

    [System.Serializable]
    public class Data{ 
        public Storage storage;
        public long updatedAt;
    }

    /// <summary>
    /// Requires data and data.storage to be non-null, because both are dereferenced. A reply parsed
    /// without storage leaves it null, and that instance cannot be serialized.
    /// </summary>
    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        jSONData["data"] =new JSONObject();


        {
            var _node = jSONData["data"];
            var d = data;
            _node["storage"] = d.storage.ToJson();
            _node["updatedAt"] = d.updatedAt;
        }

        return jSONData;
   }


    public static S2CGetProfile Parse(string json){
        S2CGetProfile _parseData = new S2CGetProfile();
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
        // Without a data object, data stays a fresh Data with null storage and updatedAt 0.
        if (tmpNode == null) return _parseData;

        if (tmpNode["storage"] != null)
        {
            
            _parseData.data.storage = Storage.Parse(tmpNode["storage"]);

        }
        // Example: {"data":{"updatedAt":42}} sets updatedAt to 42 and leaves storage null.
        if (tmpNode["updatedAt"] != null)
        {
            
            _parseData.data.updatedAt = tmpNode["updatedAt"].AsLong;

        }

        return _parseData;
    }
}
