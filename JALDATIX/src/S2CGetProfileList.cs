/*
 * Models the profile list reply: a list of profile entries plus errno and errmsg. Parse reads the
 * status from the JSON root and builds the list from the root's data array, calling the entry
 * type's Parse for each element. ToJson writes each entry back through its own ToJson.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Purchasing;





public class S2CGetProfileList : S2CBaseProtocol{
    readonly string protocol = "/profile/list";
    readonly string protocolName = "GetProfileList";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    /// <summary>
    /// Empty by default, so a reply with no data still gives a usable empty list.
    /// </summary>
    public List<FacebookProfile> data = new List<FacebookProfile>();


    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        node = jSONData;

        S2CGetProfileList d = this;
        node["data"] =new JSONArray();
        for (int i0 = 0; i0 < d.data.Count; i0++)
        {
            // Index -1 appends on a SimpleJSON array, which keeps the list's order.
            node["data"][-1] = d.data[i0].ToJson();
        }


        return jSONData;
   }


    public static S2CGetProfileList Parse(string json){
        S2CGetProfileList _parseData = new S2CGetProfileList();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        S2CGetProfileList d = _parseData;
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

        // A present data key always replaces the list. For example, a data array of two objects
        // gives Count 2, and a data value that is not an array gives an empty list.
        if (tmpNode["data"] != null)
        {
            d.data =new List<FacebookProfile>();
            JSONArray array1 = tmpNode["data"].AsArray;
            if (array1 != null)
            {
                for (int i1 = 0; i1 < array1.Count; i1++)
                {
                    // Elements comparing equal to null are skipped.
                    if (array1[i1] == null) continue;
                    d.data.Add(FacebookProfile.Parse(array1[i1]));
                }
            }
        }
        return _parseData;
    }
}
