/*
 * Describes the client configuration received as JSON and converts it both ways with SimpleJSON.
 * LoginClientConfig is the root. Its static Parse builds a default instance and fills it through
 * _Parse, which hands each nested object or array element to the matching type's own static Parse,
 * so one call on the root walks the whole tree. ToJson reverses this by asking each child for its
 * node. Every field of LoginClientConfig and CrossPromoConfig starts non-null, so keys missing
 * from the input leave empty objects or empty lists rather than nulls.
 */
using System.Collections.Generic;
using System;
using LitJson;
using SimpleJSON;

[System.Serializable]
public class LoginClientConfig
{
    /// <summary>
    /// Builds a new JSONObject on each call. The three nested objects are serialized by their own
    /// ToJson, and each list becomes an array in list order, so an empty list still writes an empty
    /// array instead of omitting the key.
    /// </summary>
    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["switchFlag"] = switchFlag.ToJson();
        _root["crossPromo"] = crossPromo.ToJson();
        _root["versionLimit"] = versionLimit.ToJson();
        _root["activities"] = new SimpleJSON.JSONArray();
        for (int i = 0; i < activities.Count; ++i)
        {
            // Assigning to index -1 of a SimpleJSON array appends, so the elements keep their list
            // order.
            _root["activities"][-1] = activities[i].ToJson();
        }
        _root["festivalOffers"] = new SimpleJSON.JSONArray();
        for (int i = 0; i < festivalOffers.Count; ++i)
        {
            _root["festivalOffers"][-1] = festivalOffers[i].ToJson();
        }
        _root["piggybank"] = new SimpleJSON.JSONArray();
        for (int i = 0; i < piggybank.Count; ++i)
        {
            _root["piggybank"][-1] = piggybank[i].ToJson();
        }
        return _root;
    }

    /// <summary>
    /// Only keys present in N overwrite fields. A missing key leaves the field's current value,
    /// which after Parse is its initializer. Because the method is protected virtual, a derived
    /// class can override it to read more keys.
    /// </summary>
    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        // A null node leaves the instance untouched, so Parse(null) returns an all-default config.
        if (N == null)
        {
            return;
        }
        if (N["switchFlag"] != null)
        {
            switchFlag = SwitchFlag.Parse(N["switchFlag"]);
        }
        if (N["crossPromo"] != null)
        {
            crossPromo = CrossPromoConfig.Parse(N["crossPromo"]);
        }
        if (N["versionLimit"] != null)
        {
            versionLimit = VersionLimitInfo.Parse(N["versionLimit"]);
        }
        if (N["activities"] != null)
        {
            // The list is replaced before the value's type is checked. A key holding something
            // other than an array therefore yields an empty list, not the previous contents.
            activities = new List<ActivityRemoteCfg>();
            SimpleJSON.JSONArray _activities = N["activities"].AsArray;
            if (_activities != null)
            {
                for (int i = 0; i < _activities.Count; i++)
                {
                    // Null elements are skipped, so the list can be shorter than the source array;
                    // for example, [a, null, b] gives two entries.
                    if (_activities[i] == null)
                    {
                        continue;
                    }
                    ActivityRemoteCfg _value = ActivityRemoteCfg.Parse(_activities[i]);
                    activities.Add(_value);
                }
            }
        }
        if (N["festivalOffers"] != null)
        {
            festivalOffers = new List<OfferRemoteCfg>();
            SimpleJSON.JSONArray _festivalOffers = N["festivalOffers"].AsArray;
            if (_festivalOffers != null)
            {
                for (int i = 0; i < _festivalOffers.Count; i++)
                {
                    if (_festivalOffers[i] == null)
                    {
                        continue;
                    }
                    OfferRemoteCfg _value = OfferRemoteCfg.Parse(_festivalOffers[i]);
                    festivalOffers.Add(_value);
                }
            }
        }
        if (N["piggybank"] != null)
        {
            piggybank = new List<PiggyBankCfg>();
            SimpleJSON.JSONArray _piggybank = N["piggybank"].AsArray;
            if (_piggybank != null)
            {
                for (int i = 0; i < _piggybank.Count; i++)
                {
                    if (_piggybank[i] == null)
                    {
                        continue;
                    }
                    PiggyBankCfg _value = PiggyBankCfg.Parse(_piggybank[i]);
                    piggybank.Add(_value);
                }
            }
        }
    }

    /// <summary>
    /// Starting from a new instance makes the defaults apply to every key the input lacks; the
    /// actual reading is delegated to _Parse.
    /// </summary>
    public static LoginClientConfig Parse(SimpleJSON.JSONNode N)
    {
        LoginClientConfig _v = new LoginClientConfig { };
        _v._Parse(N);
        return _v;
    }
    public SwitchFlag switchFlag = new SwitchFlag { };
    public CrossPromoConfig crossPromo = new CrossPromoConfig { };
    public VersionLimitInfo versionLimit = new VersionLimitInfo { };
    public List<ActivityRemoteCfg> activities = new List<ActivityRemoteCfg>();
    public List<OfferRemoteCfg> festivalOffers = new List<OfferRemoteCfg>();
    public List<PiggyBankCfg> piggybank = new List<PiggyBankCfg>();
}

/// <summary>
/// Wraps a single promotions list, parsed and written like LoginClientConfig's lists, with
/// TablePromotionSub handling each element.
/// </summary>
[System.Serializable]
public class CrossPromoConfig
{
    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["promotions"] = new SimpleJSON.JSONArray();
        for (int i = 0; i < promotions.Count; ++i)
        {
            _root["promotions"][-1] = promotions[i].ToJson();
        }
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["promotions"] != null)
        {
            promotions = new List<TablePromotionSub>();
            SimpleJSON.JSONArray _promotions = N["promotions"].AsArray;
            if (_promotions != null)
            {
                for (int i = 0; i < _promotions.Count; i++)
                {
                    if (_promotions[i] == null)
                    {
                        continue;
                    }
                    TablePromotionSub _value = TablePromotionSub.Parse(_promotions[i]);
                    promotions.Add(_value);
                }
            }
        }
    }

    public static CrossPromoConfig Parse(SimpleJSON.JSONNode N)
    {
        CrossPromoConfig _v = new CrossPromoConfig { };
        _v._Parse(N);
        return _v;
    }
    public List<TablePromotionSub> promotions = new List<TablePromotionSub>();
}

/// <summary>
/// A flat record of integer and string settings plus a list of product strings. Missing keys leave
/// the ints at 0 and begin and end at null.
/// </summary>
[System.Serializable]
public class OfferRemoteCfg
{
    public int offerType;
    public int playerMinLevel;
    public int minVer;
    public string begin;
    public string end;
    public int purchaseType;
    public int popType;
    public int entranceId;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["offerType"] = offerType;
        _root["playerMinLevel"] = playerMinLevel;
        _root["minVer"] = minVer;
        _root["begin"] = begin;
        _root["end"] = end;
        _root["purchaseType"] = purchaseType;
        _root["popType"] = popType;
        _root["entranceId"] = entranceId;
        _root["products"] = new SimpleJSON.JSONArray();
        for (int i = 0; i < products.Count; ++i)
        {
            // Each product string becomes a JSON string node through SimpleJSON's implicit
            // conversion and is then appended.
            _root["products"][-1] = products[i];
        }
        return _root;
    }

    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["offerType"] != null)
        {
            offerType = N["offerType"].AsInt;
        }
        if (N["playerMinLevel"] != null)
        {
            playerMinLevel = N["playerMinLevel"].AsInt;
        }
        if (N["minVer"] != null)
        {
            minVer = N["minVer"].AsInt;
        }
        if (N["begin"] != null)
        {
            begin = N["begin"].Value;
        }
        if (N["end"] != null)
        {
            end = N["end"].Value;
        }
        if (N["purchaseType"] != null)
        {
            purchaseType = N["purchaseType"].AsInt;
        }
        if (N["popType"] != null)
        {
            popType = N["popType"].AsInt;
        }
        if (N["entranceId"] != null)
        {
            entranceId = N["entranceId"].AsInt;
        }
        if (N["products"] != null)
        {
            // As with the other lists, a present key always resets the list, even when its value
            // turns out not to be an array.
            products = new List<string>();
            SimpleJSON.JSONArray _products = N["products"].AsArray;
            if (_products != null)
            {
                for (int i = 0; i < _products.Count; i++)
                {
                    if (_products[i] == null)
                    {
                        continue;
                    }
                    // Each entry is stored as its string Value, so a numeric element such as 5 is
                    // kept as "5".
                    products.Add(_products[i].Value);
                }
            }
        }
    }

    public static OfferRemoteCfg Parse(SimpleJSON.JSONNode N)
    {
        OfferRemoteCfg _v = new OfferRemoteCfg { };
        _v._Parse(N);
        return _v;
    }
    public List<string> products = new List<string>();
}

/// <summary>
/// Twelve integer settings with no nested data. ToJson writes and _Parse reads the same twelve
/// keys, so a round trip keeps every value.
/// </summary>
[System.Serializable]
public class PiggyBankCfg
{
    public int id;
    public int unlockLevel;
    public int unlockStartTime;
    public int unlockEndTime;
    public int duration;
    public int open;
    public int buyBase;
    public int limit;
    public int baseFactor;
    public int limitFactor;
    public int maxBuyCount;
    public int shopItemId;

    public SimpleJSON.JSONNode ToJson()
    {
        var _root = new SimpleJSON.JSONObject();
        _root["id"] = id;
        _root["unlockLevel"] = unlockLevel;
        _root["unlockStartTime"] = unlockStartTime;
        _root["unlockEndTime"] = unlockEndTime;
        _root["duration"] = duration;
        _root["open"] = open;
        _root["buyBase"] = buyBase;
        _root["limit"] = limit;
        _root["baseFactor"] = baseFactor;
        _root["limitFactor"] = limitFactor;
        _root["maxBuyCount"] = maxBuyCount;
        _root["shopItemId"] = shopItemId;
        return _root;
    }

    /// <summary>
    /// Every key is read through AsInt, and absent keys keep 0.
    /// </summary>
    protected virtual void _Parse(SimpleJSON.JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["id"] != null)
        {
            id = N["id"].AsInt;
        }
        if (N["unlockLevel"] != null)
        {
            unlockLevel = N["unlockLevel"].AsInt;
        }
        if (N["unlockStartTime"] != null)
        {
            unlockStartTime = N["unlockStartTime"].AsInt;
        }
        if (N["unlockEndTime"] != null)
        {
            unlockEndTime = N["unlockEndTime"].AsInt;
        }
        if (N["duration"] != null)
        {
            duration = N["duration"].AsInt;
        }
        if (N["open"] != null)
        {
            open = N["open"].AsInt;
        }
        if (N["buyBase"] != null)
        {
            buyBase = N["buyBase"].AsInt;
        }
        if (N["limit"] != null)
        {
            limit = N["limit"].AsInt;
        }
        if (N["baseFactor"] != null)
        {
            baseFactor = N["baseFactor"].AsInt;
        }
        if (N["limitFactor"] != null)
        {
            limitFactor = N["limitFactor"].AsInt;
        }
        if (N["maxBuyCount"] != null)
        {
            maxBuyCount = N["maxBuyCount"].AsInt;
        }
        if (N["shopItemId"] != null)
        {
            shopItemId = N["shopItemId"].AsInt;
        }
    }

    public static PiggyBankCfg Parse(SimpleJSON.JSONNode N)
    {
        PiggyBankCfg _v = new PiggyBankCfg { };
        _v._Parse(N);
        return _v;
    }
}
