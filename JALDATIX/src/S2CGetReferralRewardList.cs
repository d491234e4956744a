/*
 * Models the referral reward list reply. Unlike the list replies that carry the array directly at
 * data, this one nests the array at data.rewards. Parse reads errno and errmsg from the root, then
 * fills Data.rewards element by element through ReferralRewardData.Parse. ToJson writes the same
 * nested layout back.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine.Purchasing;

public class S2CGetReferralRewardList : S2CBaseProtocol{
    readonly string protocol = "/referral/getrewards";
    readonly string protocolName = "GetReferralRewardList";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    public Data data;

    [System.Serializable]
    public class Data{ 
         /// <summary>
         /// Initialized empty, so rewards is a usable list even when the reply lacks it.
         /// </summary>
         public List<ReferralRewardData> rewards = new List<ReferralRewardData>();
    }

    /// <summary>
    /// data must be non-null here, because its rewards list is read directly. Instances built by
    /// Parse always meet this.
    /// </summary>
    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        JSONNode node = null;
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        jSONData["data"] =new JSONObject();
        node = jSONData["data"];
        {
            var d = data;
            node["rewards"] =new JSONArray();
            for (int i0 = 0; i0 < d.rewards.Count; i0++)
            {
                // Index -1 appends, so rewards keep their list order in the output.
                node["rewards"][-1] = d.rewards[i0].ToJson();
            }
        }

        return jSONData;
   }


    public static S2CGetReferralRewardList Parse(string json){
        S2CGetReferralRewardList _parseData = new S2CGetReferralRewardList();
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
        // Without a data object, the result holds a Data whose rewards list is empty.
        if (tmpNode == null) return _parseData;

        // Example: {"data":{"rewards":[{...},{...}]}} yields two ReferralRewardData. A rewards
        // value that is not an array leaves the replaced list empty, and null elements are
        // skipped.
        if (tmpNode["rewards"] != null)
        {
            _parseData.data.rewards =new List<ReferralRewardData>();
            JSONArray array2 = tmpNode["rewards"].AsArray;
            if (array2 != null)
            {
                for (int i2 = 0; i2 < array2.Count; i2++)
                {
                    if (array2[i2] == null) continue;
                    _parseData.data.rewards.Add(ReferralRewardData.Parse(array2[i2]));
                }
            }
        }

        return _parseData;
    }
}
