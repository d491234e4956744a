/*
 * Models the reward fetch reply as LetterRewards entries plus errno and errmsg. Parse reads the
 * status from the JSON root and builds the list from the root's data array through
 * LetterRewards.Parse. ToJson serializes the list back in order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Purchasing;





public class S2CGetRewards : S2CBaseProtocol{
    readonly string protocol = "/reward";
    readonly string protocolName = "GetRewards";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    /// <summary>
    /// Empty by default, so missing data means zero rewards rather than null.
    /// </summary>
    public List<LetterRewards> data = new List<LetterRewards>();


    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        node = jSONData;

        S2CGetRewards d = this;
        node["data"] =new JSONArray();
        for (int i0 = 0; i0 < d.data.Count; i0++)
        {
            // SimpleJSON appends on index -1, preserving entry order.
            node["data"][-1] = d.data[i0].ToJson();
        }


        return jSONData;
   }


    public static S2CGetRewards Parse(string json){
        S2CGetRewards _parseData = new S2CGetRewards();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        S2CGetRewards d = _parseData;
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

        // The list is replaced only when data exists. Example: {"errno":0,"data":[{...}]} gives
        // one LetterRewards and errno 0.
        if (tmpNode["data"] != null)
        {
            d.data =new List<LetterRewards>();
            JSONArray array1 = tmpNode["data"].AsArray;
            if (array1 != null)
            {
                for (int i1 = 0; i1 < array1.Count; i1++)
                {
                    // Entries that compare equal to null are not parsed or added.
                    if (array1[i1] == null) continue;
                    d.data.Add(LetterRewards.Parse(array1[i1]));
                }
            }
        }
        return _parseData;
    }
}
