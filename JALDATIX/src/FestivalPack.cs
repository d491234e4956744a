/*
 * Represents a time-limited festival offer configured from the login response. SetRemoteCfg reads
 * its type, pop rule, level gate and begin/end times, derives an instance id, and creates one
 * unbought entry per product id. InitPurchaseStatus then merges the saved purchase state for that
 * instance id and returns the storage record to keep. The pack is open while the player passes the
 * level, some product can still be bought, and server time is within the window. A confirmed
 * purchase replaces the product list with the saved one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FestivalPack : FestivalPackBase
{
    /// <summary>
    /// Set only by SetRemoteCfg. IsOpen returns false while it is null.
    /// </summary>
    protected OfferRemoteCfg m_OfferRemoteCfg;
    private int m_BeginTime = 0;
    private int m_EndTime = 0;
    private int m_MinVer = 0;
    private FestivalPurchaseType m_PurchaseType;
    private List<StorageFestivalOfferProduct> m_ProductList;
    public List<StorageFestivalOfferProduct> ProductList
    {
        get { return m_ProductList; }
    }

    public int BeginTime
    {
        get { return m_BeginTime; }
    }

    public FestivalPack(TableOffer offerCfg)
        : base(offerCfg)
    {
    }

    public void SetRemoteCfg(OfferRemoteCfg cfg)
    {
        m_OfferRemoteCfg = cfg;

        m_FestivalType = (EnumOfferType)cfg.offerType;
        m_PurchaseType = (FestivalPurchaseType)cfg.purchaseType;
        EntranceId = cfg.entranceId;
        PopType = (EnumPopType)cfg.popType;
        PlayerMinLevel = cfg.playerMinLevel;
        m_MinVer = cfg.minVer;
        // begin and end are parsed as date strings and turned into second timestamps. A string
        // that does not parse throws here.
        m_BeginTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(cfg.begin));
        m_EndTime = NewTimeUtils.UtcDateTimeToTimeStamp(DateTime.Parse(cfg.end));
        // For example, offerType 5 with times 1000 and 2000 gives "5_1000_2000". A changed window
        // gives a new id, so earlier purchase and pop records no longer match.
        m_InstanceId = string.Format("{0}_{1}_{2}", cfg.offerType, BeginTime, m_EndTime);

        List<string> pidList = cfg.products;
        // With no product ids m_ProductList stays null, so CheckPurchas returns false and the pack
        // never opens.
        if (pidList.Count > 0)
        {
            m_ProductList = new List<StorageFestivalOfferProduct>();
            StorageDirtyFlag.isDirtyActive = false;
            for (int i = 0; i < pidList.Count; i++)
            {
                StorageFestivalOfferProduct purchaseInfo = new StorageFestivalOfferProduct()
                {
                    pid = pidList[i],
                    purchased = 0,
                    dt = 0
                };
                m_ProductList.Add(purchaseInfo);
            }
            StorageDirtyFlag.isDirtyActive = true;
        }

    }

    /// <summary>
    /// Finds the saved record by instance id, or starts an empty one if there is none.
    /// </summary>
    public StorageFestivalOffer InitPurchaseStatus(List<StorageFestivalOffer> offerListStorage)
    {
        var storeOffer = offerListStorage.Find(obj => obj.instanceId == m_InstanceId);
        if (storeOffer == null)
        {
            storeOffer = new StorageFestivalOffer()
            {
                instanceId = m_InstanceId
            };
        }

        //从本地读档里找到已购买套餐
        System.Collections.Generic.List<StorageFestivalOfferProduct> purchaseInfoList = storeOffer.pi;
        // Copies purchased and dt for each saved product that is still in the current list. Saved
        // products that are no longer configured are dropped.
        if (purchaseInfoList != null && purchaseInfoList.Count > 0) 
        {
            for (int i = 0; i < purchaseInfoList.Count; i++)
            {
                StorageFestivalOfferProduct purchaseInfo = purchaseInfoList[i];
                if (m_ProductList != null && m_ProductList.Count > 0) 
                {
                    for (int j = 0; j < m_ProductList.Count; j++) 
                    {
                        //已购买 会影响是否显示在面板
                        if (m_ProductList[j].pid == purchaseInfo.pid) 
                        {
                            m_ProductList[j].purchased = purchaseInfo.purchased;
                            //以下逻辑是每日礼包，跨天（UTC）重置，即可再次购买
                            if (CanPurchase(purchaseInfo))
                            {
                                // For a daily pack bought on an earlier UTC day, or any pack still
                                // unbought, dt is reset to 0.
                                m_ProductList[j].dt = 0;
                            }
                            else
                            {
                                m_ProductList[j].dt = purchaseInfo.dt;
                            }
                        }
                    }
                }
            }
        }

        // The record now holds this pack's own list object, so changes to these entries also
        // appear in storage.
        storeOffer.pi = m_ProductList;

        return storeOffer;
    }

    /// <summary>
    /// A daily pack can be bought again once server time falls on a different UTC day from dt, so a
    /// dt of 0 always allows it. Other types can be bought only while purchased is 0.
    /// </summary>
    public bool CanPurchase(StorageFestivalOfferProduct purchaseInfo)
    {
        bool result = false;
        if (m_PurchaseType == FestivalPurchaseType.DAILY)
        {
            result = Utils.IsSameDayUTC(GameUtils.GetServerTimeInSecond(), purchaseInfo.dt) == false;
        }
        else
        {
            result = purchaseInfo.purchased == 0;
        }

        return result;
    }

    /// <summary>
    /// True if any product can still be bought. A null list gives false.
    /// </summary>
    public bool CheckPurchas()
    {
        if (m_ProductList != null)
        {
            for (int i = 0; i < m_ProductList.Count; i++)
            {
                if (CanPurchase(m_ProductList[i]))
                    return true;
            }
        }

        return false;
    }

    public override bool IsOpen()
    {
        if (m_OfferRemoteCfg != null)
        {
            if (GameUtils.IsPassLevel(m_OfferRemoteCfg.playerMinLevel, true) == false)
            {
                return false;
            }

            if (CheckPurchas() == false)
            {
                return false;
            }

            // The pack is closed at the exact end second, because the countdown is 0 there.
            return GetCountDown() > 0;
        }

        return false;
    }

    /// <summary>
    /// For example, with begin 1000 and end 2000, time 1500 gives 500, while 900 or 2100 gives 0.
    /// </summary>
    public override int GetCountDown()
    {
        int currTime = (int)GameUtils.GetServerTimeInSecond();
        int countDown = 0;
        if (currTime >= BeginTime && currTime <= m_EndTime)
        {
            countDown = m_EndTime - currTime;
        }
        return countDown;
    }

    /// <summary>
    /// The pack passes itself as the window argument, which the sale controllers read as their
    /// FestivalPack. Other types, or a closed pack, fall back to the base, which only runs the
    /// callback.
    /// </summary>
    public override void OpenWindow(Action callBack)
    {
        if (IsOpen())
        {
            switch (m_FestivalType)
            {
                case EnumOfferType.ValentinePack:
                    Singleton<UIManager>.Instance.OpenPopWindow("sale/Prefabs/valentine_sale", null, this, callBack);
                    break;
                case EnumOfferType.EnergyBuffPack:
                    Singleton<UIManager>.Instance.OpenPopWindow("sale/Prefabs/energy_sale", null, this, callBack);
                    break;
                default:
                    base.OpenWindow(callBack);
                    break;
            }
        }
        else
        {
            base.OpenWindow(callBack);
        }
    }

    /// <summary>
    /// Acts only inside the begin–end window and only when storage has a record for this instance
    /// id.
    /// </summary>
    public override bool ConfirmProduct(TableShop product)
    {
        if (m_ProductList == null || m_ProductList.Count < 0)
            return false;

        if (DuringCurrentPack() == false)
            return false;

        var storeOffer = SingletonPersistent<StorageManager>.Instance.GetStorage().offer.festivalOffers.Find(obj => obj.instanceId == m_InstanceId);

        if (storeOffer == null)
            return false;

        bool bFind = false;
        // Marks the first saved entry with this product id as bought now. storeOffer.pi must not
        // be null here.
        for (int i = 0; i < storeOffer.pi.Count; i++)
        {
            if (storeOffer.pi[i].pid == product.product_id)
            {
                storeOffer.pi[i].dt = (int)GameUtils.GetServerTimeInSecond();
                storeOffer.pi[i].purchased = 1;
                bFind = true;
                break;
            }
        }

        if (bFind == false)
            return false;

        // Taking the saved list makes later CanPurchase checks see the purchase.
        m_ProductList = storeOffer.pi;

        return true;
    }

    private bool DuringCurrentPack()
    {
        int currTime = (int)GameUtils.GetServerTimeInSecond();
        if (currTime >= BeginTime && currTime <= m_EndTime)
        {
            return true;
        }
        return false;
    }

}
