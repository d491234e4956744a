/*
 * Models the reward claim reply as a list of ClaimRrwards entries plus the inherited errno and
 * errmsg. Parse reads the status fields from the JSON root and builds the list from the root's
 * data array, handing each element to ClaimRrwards.Parse. ToJson does the reverse, serializing
 * each entry through its own ToJson.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Purchasing;





public class S2CClaimRewards : S2CBaseProtocol{
    readonly string protocol = "/reward/claim/v2";
    readonly string protocolName = "ClaimRewards";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    /// <summary>
    /// Starts empty, so callers can loop over it even when the reply has no data key.
    /// </summary>
    public List<ClaimRrwards> data = new List<ClaimRrwards>();


    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        node = jSONData;

        S2CClaimRewards d = this;
        node["data"] =new JSONArray();
        for (int i0 = 0; i0 < d.data.Count; i0++)
        {
            // Assigning to index -1 of a SimpleJSON array appends, so output order matches list
            // order.
            node["data"][-1] = d.data[i0].ToJson();
        }


        return jSONData;
   }


    public static S2CClaimRewards Parse(string json){
        S2CClaimRewards _parseData = new S2CClaimRewards();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        S2CClaimRewards d = _parseData;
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

        // The list is replaced only when data is present. For example, {"data":[{...},{...}]}
        // gives Count 2, and a data value that is not an array leaves the new list empty.
        if (tmpNode["data"] != null)
        {
            d.data =new List<ClaimRrwards>();
            JSONArray array1 = tmpNode["data"].AsArray;
            if (array1 != null)
            {
                for (int i1 = 0; i1 < array1.Count; i1++)
                {
                    // Elements that compare equal to null are skipped rather than parsed.
                    if (array1[i1] == null) continue;
                    d.data.Add(ClaimRrwards.Parse(array1[i1]));
                }
            }
        }
        return _parseData;
    }
}
