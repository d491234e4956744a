/*
 * Models the login reply. Parse turns the JSON into a Data holding token, secret, playerId,
 * timestamp, A/B test data, an unread-messages flag, client config, profile data, region, referral
 * code and a payment level id. Nested objects go through their own Parse methods, and scalars use
 * SimpleJSON's Value, AsInt, AsLong and AsBool. ToJson writes every field back, delegating nested
 * objects to their ToJson.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.Purchasing;

public class S2CLogin : S2CBaseProtocol{
    readonly string protocol = "/session/login";
    readonly string protocolName = "Login";
    public override string Protocol{
        get { return protocol;}
    }

    public override string ProtocolName{
        get { return protocolName;}
    }

    public Data data;

    [System.Serializable]
    public class Data{ 
        public string token;
        public string secret;
        public int playerId;
        public long timestamp;
        public StorageABTestData abtests;
        public bool has_unread_messages;
        /// <summary>
        /// The only field created by default, so config is non-null unless a parsed reply replaces
        /// it. abtests, profileData and region stay null until their keys appear.
        /// </summary>
        public LoginClientConfig config = new LoginClientConfig();
        public ProfileData profileData;
        public RegionData region;
        public string referralCode;
        public int switchPaymentLevelId;

    }

    /// <summary>
    /// Requires data, abtests, config, profileData and region to be non-null, because each nested
    /// ToJson is called without a check. A reply parsed without abtests, profileData or region
    /// cannot be written back.
    /// </summary>
    public  JSONNode ToJson(){
        JSONObject jSONData = new JSONObject();
        jSONData["errno"] = errno;
        jSONData["errmsg"] = errmsg;
        jSONData["data"] =new JSONObject();


        {
            var _node = jSONData["data"];
            var d = data;
            _node["token"] = d.token;
            _node["secret"] = d.secret;
            _node["playerId"] = d.playerId;
            _node["timestamp"] = d.timestamp;
            _node["abtests"] = d.abtests.ToJson();
            _node["has_unread_messages"] = d.has_unread_messages;
            _node["config"] = d.config.ToJson();
            _node["profileData"] = d.profileData.ToJson();
            _node["region"] = d.region.ToJson();
            _node["referralCode"] = d.referralCode;
            _node["switchPaymentLevelId"] = d.switchPaymentLevelId;
        }

        return jSONData;
   }


    public static S2CLogin Parse(string json){
        S2CLogin _parseData = new S2CLogin();
        JSONNode jSONData = null;
        JSONNode tmpNode = null;

        // A fresh Data is created before parsing, so scalars default to 0, false or null and
        // config holds a default LoginClientConfig.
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
        // With no data object, only errno and errmsg reflect the reply.
        if (tmpNode == null) return _parseData;

        // Each key is copied only when present, so omitted keys keep the defaults set above.
        // Example: {"data":{"playerId":7,"has_unread_messages":true}} sets those two and leaves
        // token null.
        if (tmpNode["token"] != null)
        {
            
            _parseData.data.token = tmpNode["token"].Value;

        }
        if (tmpNode["secret"] != null)
        {
            
            _parseData.data.secret = tmpNode["secret"].Value;

        }
        if (tmpNode["playerId"] != null)
        {
            
            _parseData.data.playerId = tmpNode["playerId"].AsInt;

        }
        if (tmpNode["timestamp"] != null)
        {
            
            _parseData.data.timestamp = tmpNode["timestamp"].AsLong;

        }
        if (tmpNode["abtests"] != null)
        {
            
            _parseData.data.abtests = StorageABTestData.Parse(tmpNode["abtests"]);

        }
        if (tmpNode["has_unread_messages"] != null)
        {
            
            _parseData.data.has_unread_messages = tmpNode["has_unread_messages"].AsBool;

        }
        // A present config key replaces the default LoginClientConfig with the parsed one.
        if (tmpNode["config"] != null)
        {
            
            _parseData.data.config = LoginClientConfig.Parse(tmpNode["config"]);

        }
        if (tmpNode["profileData"] != null)
        {
            
            _parseData.data.profileData = ProfileData.Parse(tmpNode["profileData"]);

        }
        if (tmpNode["region"] != null)
        {
            
            _parseData.data.region = RegionData.Parse(tmpNode["region"]);

        }
        if (tmpNode["referralCode"] != null)
        {
            
            _parseData.data.referralCode = tmpNode["referralCode"].Value;

        }
        // switchPaymentLevelId stays 0 when the key is absent.
        if (tmpNode["switchPaymentLevelId"] != null)
        {
            
            _parseData.data.switchPaymentLevelId = tmpNode["switchPaymentLevelId"].AsInt;

        }

        return _parseData;
    }
}
