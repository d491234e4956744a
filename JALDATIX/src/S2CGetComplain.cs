/*
 * Models the complaint list reply as ComplainMsg entries plus the inherited errno and errmsg.
 * Parse reads the status from the JSON root and builds the list from the root-level data array,
 * handing each element to ComplainMsg.Parse. ToJson rebuilds that shape, with each entry
 * serialized by its own ToJson.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Purchasing;





public class S2CGetComplain : S2CBaseProtocol{
    readonly string protocol = "/user_complain";
    readonly string protocolName = "GetComplain";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    /// <summary>
    /// Initialized empty so the list is usable even if Parse finds no data key.
    /// </summary>
    public List<ComplainMsg> data = new List<ComplainMsg>();


    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        node = jSONData;

        S2CGetComplain d = this;
        node["data"] =new JSONArray();
        for (int i0 = 0; i0 < d.data.Count; i0++)
        {
            // SimpleJSON treats index -1 as append, so entries keep their list order.
            node["data"][-1] = d.data[i0].ToJson();
        }


        return jSONData;
   }


    public static S2CGetComplain Parse(string json){
        S2CGetComplain _parseData = new S2CGetComplain();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        S2CGetComplain d = _parseData;
        jSONData = JSON.Parse(json);
        tmpNode = jSONData;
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
        if (tmpNode == null) return _parseData;

        // A present data key always swaps in a new list. Example: three array elements, one of
        // them null, produce two entries.
        if (tmpNode["data"] != null)
        {
            d.data =new List<ComplainMsg>();
            // The null check after AsArray covers a data value that is not a JSON array, which
            // leaves the list empty.
            JSONArray array1 = tmpNode["data"].AsArray;
            if (array1 != null)
            {
                for (int i1 = 0; i1 < array1.Count; i1++)
                {
                    if (array1[i1] == null) continue;
                    d.data.Add(ComplainMsg.Parse(array1[i1]));
                }
            }
        }
        return _parseData;
    }
}
