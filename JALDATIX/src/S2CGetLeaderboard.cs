/*
 * Models the leaderboard reply as LeaderBoardItem rows plus errno and errmsg. Parse takes the
 * status from the JSON root and turns each element of the root's data array into a row through
 * LeaderBoardItem.Parse. ToJson writes the rows back in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Purchasing;





public class S2CGetLeaderboard : S2CBaseProtocol{
    readonly string protocol = "/leaderboard/fetch";
    readonly string protocolName = "GetLeaderboard";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    /// <summary>
    /// Starts empty, so an absent data key yields zero rows instead of null.
    /// </summary>
    public List<LeaderBoardItem> data = new List<LeaderBoardItem>();


    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        node = jSONData;

        S2CGetLeaderboard d = this;
        node["data"] =new JSONArray();
        for (int i0 = 0; i0 < d.data.Count; i0++)
        {
            // SimpleJSON appends on index -1, so row order is kept.
            node["data"][-1] = d.data[i0].ToJson();
        }


        return jSONData;
   }


    public static S2CGetLeaderboard Parse(string json){
        S2CGetLeaderboard _parseData = new S2CGetLeaderboard();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        S2CGetLeaderboard d = _parseData;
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

        // The row list is swapped in only when data is present. Example:
        // {"data":[{...},{...},{...}]} gives three rows in array order.
        if (tmpNode["data"] != null)
        {
            d.data =new List<LeaderBoardItem>();
            JSONArray array1 = tmpNode["data"].AsArray;
            if (array1 != null)
            {
                for (int i1 = 0; i1 < array1.Count; i1++)
                {
                    // Null array elements are left out of the row list.
                    if (array1[i1] == null) continue;
                    d.data.Add(LeaderBoardItem.Parse(array1[i1]));
                }
            }
        }
        return _parseData;
    }
}
