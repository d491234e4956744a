/*
 * Root object of the save data, holding one instance of each storage section. Each method passes a
 * single operation to every section in the same fixed field order: flag caching and merging, the
 * dirty and auto-dirty queries, full and partial JSON export, and parsing. ToJson returns a full
 * snapshot as text. ToJsonLite returns text holding only the sections that report changes, under
 * keys prefixed with "storage.". Parse builds a new Storage from a JSON node and keeps defaults
 * for anything the node lacks.
 */
using SimpleJSON;

//Auto generated
public class Storage
{

    /// <summary>
    /// Every section is constructed here, so a fresh Storage, and any section that Parse does not
    /// replace, has a non-null default. Each field name, its JSON key in ToJson, ToJsonLite and
    /// Parse, and its section type must stay paired; for example, field rate uses key "rate" and
    /// type StorageRateUs. A new section must be added to every method below.
    /// </summary>
    public StorageCurrency currency = new StorageCurrency();
    public StorageMapProxy mapProxy = new StorageMapProxy();
    public StorageAvatar avatar = new StorageAvatar();
    public StorageGlobal global = new StorageGlobal();
    public StorageGuide guide = new StorageGuide();
    public StorageAd ad = new StorageAd();
    public StorageUpload upload = new StorageUpload();
    public StorageBasic basic = new StorageBasic();
    public StorageDevice device = new StorageDevice();
    public StorageRateUs rate = new StorageRateUs();
    public StorageLikeUs like = new StorageLikeUs();
    public StorageFbBind fbbind = new StorageFbBind();
    public StorageGift gift = new StorageGift();
    public StorageVipCustomer vipc = new StorageVipCustomer();
    public StoragePromotion promotion = new StoragePromotion();
    public StorageNewUpgrade newUpgrade = new StorageNewUpgrade();
    public StorageDelivery delivery = new StorageDelivery();
    public StorageDeliveryItem deliveryItem = new StorageDeliveryItem();
    public StorageActivity activity = new StorageActivity();
    public StorageOffer offer = new StorageOffer();
    public StorageSurvey survey = new StorageSurvey();
    public StorageNews news = new StorageNews();
    public StorageDailyStore dailyStore = new StorageDailyStore();
    public StoragePiggyBank piggybank = new StoragePiggyBank();
    public StorageDailyBouns bonus = new StorageDailyBouns();
    public StorageVersionMap versionMap = new StorageVersionMap();

    /// <summary>
    /// Calls each section's CacheAndResetDirty in field order; for sections built like
    /// PiggyBankItem or StorageAchieve, the call continues down to each field flag or child item.
    /// </summary>
    public void CacheAndResetDirty()
    {
        currency.CacheAndResetDirty();
        mapProxy.CacheAndResetDirty();
        avatar.CacheAndResetDirty();
        global.CacheAndResetDirty();
        guide.CacheAndResetDirty();
        ad.CacheAndResetDirty();
        upload.CacheAndResetDirty();
        basic.CacheAndResetDirty();
        device.CacheAndResetDirty();
        rate.CacheAndResetDirty();
        like.CacheAndResetDirty();
        fbbind.CacheAndResetDirty();
        gift.CacheAndResetDirty();
        vipc.CacheAndResetDirty();
        promotion.CacheAndResetDirty();
        newUpgrade.CacheAndResetDirty();
        delivery.CacheAndResetDirty();
        deliveryItem.CacheAndResetDirty();
        activity.CacheAndResetDirty();
        offer.CacheAndResetDirty();
        survey.CacheAndResetDirty();
        news.CacheAndResetDirty();
        dailyStore.CacheAndResetDirty();
        piggybank.CacheAndResetDirty();
        bonus.CacheAndResetDirty();
        versionMap.CacheAndResetDirty();
    }
    /// <summary>
    /// Same order as CacheAndResetDirty; a section left out of one of these two lists would have
    /// its flags handled by only one of the paired calls.
    /// </summary>
    public void MergeDirty()
    {
        currency.MergeDirty();
        mapProxy.MergeDirty();
        avatar.MergeDirty();
        global.MergeDirty();
        guide.MergeDirty();
        ad.MergeDirty();
        upload.MergeDirty();
        basic.MergeDirty();
        device.MergeDirty();
        rate.MergeDirty();
        like.MergeDirty();
        fbbind.MergeDirty();
        gift.MergeDirty();
        vipc.MergeDirty();
        promotion.MergeDirty();
        newUpgrade.MergeDirty();
        delivery.MergeDirty();
        deliveryItem.MergeDirty();
        activity.MergeDirty();
        offer.MergeDirty();
        survey.MergeDirty();
        news.MergeDirty();
        dailyStore.MergeDirty();
        piggybank.MergeDirty();
        bonus.MergeDirty();
        versionMap.MergeDirty();
    }

    /// <summary>
    /// A method, unlike the sections' IsDirty properties. It returns true at the first dirty
    /// section in field order and false only when every section reports clean.
    /// </summary>
    public bool IsDirty()
    {
        if(currency.IsDirty) return true;
        if(mapProxy.IsDirty) return true;
        if(avatar.IsDirty) return true;
        if(global.IsDirty) return true;
        if(guide.IsDirty) return true;
        if(ad.IsDirty) return true;
        if(upload.IsDirty) return true;
        if(basic.IsDirty) return true;
        if(device.IsDirty) return true;
        if(rate.IsDirty) return true;
        if(like.IsDirty) return true;
        if(fbbind.IsDirty) return true;
        if(gift.IsDirty) return true;
        if(vipc.IsDirty) return true;
        if(promotion.IsDirty) return true;
        if(newUpgrade.IsDirty) return true;
        if(delivery.IsDirty) return true;
        if(deliveryItem.IsDirty) return true;
        if(activity.IsDirty) return true;
        if(offer.IsDirty) return true;
        if(survey.IsDirty) return true;
        if(news.IsDirty) return true;
        if(dailyStore.IsDirty) return true;
        if(piggybank.IsDirty) return true;
        if(bonus.IsDirty) return true;
        if(versionMap.IsDirty) return true;
        return false;
    }

    public bool IsAutoDirty
	{
		// True when any section reports auto-dirty; the check stops at the first hit.
		get
		{
            if(currency.IsAutoDirty) return true;
            if(mapProxy.IsAutoDirty) return true;
            if(avatar.IsAutoDirty) return true;
            if(global.IsAutoDirty) return true;
            if(guide.IsAutoDirty) return true;
            if(ad.IsAutoDirty) return true;
            if(upload.IsAutoDirty) return true;
            if(basic.IsAutoDirty) return true;
            if(device.IsAutoDirty) return true;
            if(rate.IsAutoDirty) return true;
            if(like.IsAutoDirty) return true;
            if(fbbind.IsAutoDirty) return true;
            if(gift.IsAutoDirty) return true;
            if(vipc.IsAutoDirty) return true;
            if(promotion.IsAutoDirty) return true;
            if(newUpgrade.IsAutoDirty) return true;
            if(delivery.IsAutoDirty) return true;
            if(deliveryItem.IsAutoDirty) return true;
            if(activity.IsAutoDirty) return true;
            if(offer.IsAutoDirty) return true;
            if(survey.IsAutoDirty) return true;
            if(news.IsAutoDirty) return true;
            if(dailyStore.IsAutoDirty) return true;
            if(piggybank.IsAutoDirty) return true;
            if(bonus.IsAutoDirty) return true;
            if(versionMap.IsAutoDirty) return true;
			return false;
		}
		// Assigning pushes the same value into every section; for PiggyBankItem-style items this
		// reaches the item flag and every field flag.
		set
		{
            currency.IsAutoDirty = value;
            mapProxy.IsAutoDirty = value;
            avatar.IsAutoDirty = value;
            global.IsAutoDirty = value;
            guide.IsAutoDirty = value;
            ad.IsAutoDirty = value;
            upload.IsAutoDirty = value;
            basic.IsAutoDirty = value;
            device.IsAutoDirty = value;
            rate.IsAutoDirty = value;
            like.IsAutoDirty = value;
            fbbind.IsAutoDirty = value;
            gift.IsAutoDirty = value;
            vipc.IsAutoDirty = value;
            promotion.IsAutoDirty = value;
            newUpgrade.IsAutoDirty = value;
            delivery.IsAutoDirty = value;
            deliveryItem.IsAutoDirty = value;
            activity.IsAutoDirty = value;
            offer.IsAutoDirty = value;
            survey.IsAutoDirty = value;
            news.IsAutoDirty = value;
            dailyStore.IsAutoDirty = value;
            piggybank.IsAutoDirty = value;
            bonus.IsAutoDirty = value;
            versionMap.IsAutoDirty = value;
		}
	}

    /// <summary>
    /// Always writes every section in full, whatever its dirty state, and returns JSON text rather
    /// than a node; these keys are the ones Parse reads back.
    /// </summary>
    public string ToJson()
    {
        return new JSONObject
        {
            {"currency", currency.ToJson()},
            {"mapProxy", mapProxy.ToJson()},
            {"avatar", avatar.ToJson()},
            {"global", global.ToJson()},
            {"guide", guide.ToJson()},
            {"ad", ad.ToJson()},
            {"upload", upload.ToJson()},
            {"basic", basic.ToJson()},
            {"device", device.ToJson()},
            {"rate", rate.ToJson()},
            {"like", like.ToJson()},
            {"fbbind", fbbind.ToJson()},
            {"gift", gift.ToJson()},
            {"vipc", vipc.ToJson()},
            {"promotion", promotion.ToJson()},
            {"newUpgrade", newUpgrade.ToJson()},
            {"delivery", delivery.ToJson()},
            {"deliveryItem", deliveryItem.ToJson()},
            {"activity", activity.ToJson()},
            {"offer", offer.ToJson()},
            {"survey", survey.ToJson()},
            {"news", news.ToJson()},
            {"dailyStore", dailyStore.ToJson()},
            {"piggybank", piggybank.ToJson()},
            {"bonus", bonus.ToJson()},
            {"versionMap", versionMap.ToJson()},
        }.ToString();
    }
    
    /// <summary>
    /// Builds a partial update: sections whose IsDirty is false are skipped entirely, and each
    /// dirty section writes into one shared root under "storage." followed by its JSON key. The
    /// dotted paths are flat keys on rootN, not nested objects. For example, if only currency is
    /// dirty, currency.ToJsonLite is the only call, with prefix "storage.currency". When nothing is
    /// dirty, the result is the text of an empty object.
    /// </summary>
    public string ToJsonLite()
    {
        var rootN = new JSONObject();

        if(currency.IsDirty) currency.ToJsonLite("storage.currency", rootN);
        if(mapProxy.IsDirty) mapProxy.ToJsonLite("storage.mapProxy", rootN);
        if(avatar.IsDirty) avatar.ToJsonLite("storage.avatar", rootN);
        if(global.IsDirty) global.ToJsonLite("storage.global", rootN);
        if(guide.IsDirty) guide.ToJsonLite("storage.guide", rootN);
        if(ad.IsDirty) ad.ToJsonLite("storage.ad", rootN);
        if(upload.IsDirty) upload.ToJsonLite("storage.upload", rootN);
        if(basic.IsDirty) basic.ToJsonLite("storage.basic", rootN);
        if(device.IsDirty) device.ToJsonLite("storage.device", rootN);
        if(rate.IsDirty) rate.ToJsonLite("storage.rate", rootN);
        if(like.IsDirty) like.ToJsonLite("storage.like", rootN);
        if(fbbind.IsDirty) fbbind.ToJsonLite("storage.fbbind", rootN);
        if(gift.IsDirty) gift.ToJsonLite("storage.gift", rootN);
        if(vipc.IsDirty) vipc.ToJsonLite("storage.vipc", rootN);
        if(promotion.IsDirty) promotion.ToJsonLite("storage.promotion", rootN);
        if(newUpgrade.IsDirty) newUpgrade.ToJsonLite("storage.newUpgrade", rootN);
        if(delivery.IsDirty) delivery.ToJsonLite("storage.delivery", rootN);
        if(deliveryItem.IsDirty) deliveryItem.ToJsonLite("storage.deliveryItem", rootN);
        if(activity.IsDirty) activity.ToJsonLite("storage.activity", rootN);
        if(offer.IsDirty) offer.ToJsonLite("storage.offer", rootN);
        if(survey.IsDirty) survey.ToJsonLite("storage.survey", rootN);
        if(news.IsDirty) news.ToJsonLite("storage.news", rootN);
        if(dailyStore.IsDirty) dailyStore.ToJsonLite("storage.dailyStore", rootN);
        if(piggybank.IsDirty) piggybank.ToJsonLite("storage.piggybank", rootN);
        if(bonus.IsDirty) bonus.ToJsonLite("storage.bonus", rootN);
        if(versionMap.IsDirty) versionMap.ToJsonLite("storage.versionMap", rootN);

        return rootN.ToString();
    }

    /// <summary>
    /// Starts from a default Storage, so a null node or a missing key leaves that section at its
    /// fresh default instead of null. SimpleJSON's lookup for an absent key compares equal to null,
    /// and the checks below rely on that. A section that is present is replaced by the object its
    /// type's Parse returns.
    /// </summary>
    public static Storage Parse(JSONNode N)
    {
        var stor = new Storage();
        if(N == null) return stor;

        if(N["currency"] != null) 
            stor.currency = StorageCurrency.Parse(N["currency"]);
        if(N["mapProxy"] != null) 
            stor.mapProxy = StorageMapProxy.Parse(N["mapProxy"]);
        if(N["avatar"] != null) 
            stor.avatar = StorageAvatar.Parse(N["avatar"]);
        if(N["global"] != null) 
            stor.global = StorageGlobal.Parse(N["global"]);
        if(N["guide"] != null) 
            stor.guide = StorageGuide.Parse(N["guide"]);
        if(N["ad"] != null) 
            stor.ad = StorageAd.Parse(N["ad"]);
        if(N["upload"] != null) 
            stor.upload = StorageUpload.Parse(N["upload"]);
        if(N["basic"] != null) 
            stor.basic = StorageBasic.Parse(N["basic"]);
        if(N["device"] != null) 
            stor.device = StorageDevice.Parse(N["device"]);
        if(N["rate"] != null) 
            stor.rate = StorageRateUs.Parse(N["rate"]);
        if(N["like"] != null) 
            stor.like = StorageLikeUs.Parse(N["like"]);
        if(N["fbbind"] != null) 
            stor.fbbind = StorageFbBind.Parse(N["fbbind"]);
        if(N["gift"] != null) 
            stor.gift = StorageGift.Parse(N["gift"]);
        if(N["vipc"] != null) 
            stor.vipc = StorageVipCustomer.Parse(N["vipc"]);
        if(N["promotion"] != null) 
            stor.promotion = StoragePromotion.Parse(N["promotion"]);
        if(N["newUpgrade"] != null) 
            stor.newUpgrade = StorageNewUpgrade.Parse(N["newUpgrade"]);
        if(N["delivery"] != null) 
            stor.delivery = StorageDelivery.Parse(N["delivery"]);
        if(N["deliveryItem"] != null) 
            stor.deliveryItem = StorageDeliveryItem.Parse(N["deliveryItem"]);
        if(N["activity"] != null) 
            stor.activity = StorageActivity.Parse(N["activity"]);
        if(N["offer"] != null) 
            stor.offer = StorageOffer.Parse(N["offer"]);
        if(N["survey"] != null) 
            stor.survey = StorageSurvey.Parse(N["survey"]);
        if(N["news"] != null) 
            stor.news = StorageNews.Parse(N["news"]);
        if(N["dailyStore"] != null) 
            stor.dailyStore = StorageDailyStore.Parse(N["dailyStore"]);
        if(N["piggybank"] != null) 
            stor.piggybank = StoragePiggyBank.Parse(N["piggybank"]);
        if(N["bonus"] != null) 
            stor.bonus = StorageDailyBouns.Parse(N["bonus"]);
        if(N["versionMap"] != null) 
            stor.versionMap = StorageVersionMap.Parse(N["versionMap"]);

        return stor;
    }

}
