/*
 * Builds and owns the list of sale packs offered to the player. Remote festival offers come from
 * the login response, each matched to a local offer table row, followed by starter packs taken
 * from the table. Auto-popping packs are chained so each window opens from the previous one's
 * callback. On a purchase event it marks the matching product as bought, either through a pack in
 * the list or directly in the saved festival offers. Calling Init again rebuilds the list but
 * subscribes to the event only once.
 */
using System;
using System.Collections.Generic;
using JALDATIX;
using UnityEngine;

public class FestivalManager : Singleton<FestivalManager>, IEventHandler<StorePackagePurchasedEvent>
{
    private List<FestivalPackBase> m_PackList = new List<FestivalPackBase>();

    private bool m_IsInit = false;

    /// <summary>
    /// The flag guards only the subscription. The list is cleared and rebuilt on every call.
    /// </summary>
    public void Init()
    {
        if (!m_IsInit)
        {
            EventManager.Instance.Subscribe<StorePackagePurchasedEvent>(this);
        }
        m_IsInit = true;

        // Remote packs are added before starter packs, so they come first in GetPackByType and
        // GetAutoPacks.
        m_PackList.Clear();
        InitRemotePack();
        InitStablePack();
    }

    private void InitStablePack()
    {
        List<TableOffer> list = TableManager.GetOfferList();
        for (int i = 0; i < list.Count; i++)
        {
            TableOffer cfg = list[i];
            // Only rows with offerType 1 become starter packs, and that row supplies the entrance,
            // pop rule and minimum level.
            if (cfg.offerType == 1)
            {
                StarterPack starterPack = new StarterPack(cfg)
                {
                    EntranceId = cfg.entranceId,
                    PopType = (EnumPopType)cfg.popType,
                    PlayerMinLevel = cfg.limit,
                };
                starterPack.SetFestivalType(EnumOfferType.StarterPack);
                m_PackList.Add(starterPack);
            }
        }
    }

    private void InitRemotePack()
    {
        var temp = Singleton<LoginManager>.Instance.LoginProtocol;
        // Without login config nothing here runs, so the saved festival offers keep their previous
        // contents.
        if (temp != null && temp.data.config != null)
        {
            var localFestivalOffer = SingletonPersistent<StorageManager>.Instance.GetStorage().offer.festivalOffers;
            List<StorageFestivalOffer> newFestivalOffer = new List<StorageFestivalOffer>();
            List<OfferRemoteCfg> uploadList = temp.data.config.festivalOffers;
            for (int i = 0; i < uploadList.Count; i++)
            {
                OfferRemoteCfg remoteCfg = uploadList[i];
                // The first table row with the same offerType becomes the pack's fallback config.
                // Remote entries with no matching row are dropped and get no storage record.
                TableOffer cfg = TableManager.GetOffer(obj => obj.offerType == remoteCfg.offerType);
                if (cfg != null)
                {
                    FestivalPack festivalPack = new FestivalPack(cfg);
                    festivalPack.SetRemoteCfg(remoteCfg);
                    festivalPack.SetFestivalType((EnumOfferType)cfg.offerType);
                    m_PackList.Add(festivalPack);
                    StorageFestivalOffer storageFestivalOffer =festivalPack.InitPurchaseStatus(localFestivalOffer);
                    newFestivalOffer.Add(storageFestivalOffer);
                }
            }

            // Replacing the saved list keeps only records for offers still configured remotely, so
            // records of other instance ids are discarded. The whole storage is then flagged for
            // the next upload.
            SingletonPersistent<StorageManager>.Instance.GetStorage().offer.festivalOffers = newFestivalOffer;
            SingletonPersistent<StorageManager>.Instance.SetNextUploadWholeStorage();
        }
    }

    public List<FestivalPackBase> GetPacks()
    {
        return m_PackList;
    }

    /// <summary>
    /// Returns the first open pack of that type, or null if none is open, even when a closed pack
    /// of that type exists.
    /// </summary>
    public FestivalPackBase GetPackByType(EnumOfferType type)
    {
        for (int i = 0; i < m_PackList.Count; i++)
        {
            if (m_PackList[i].GetFestivalType() == type && m_PackList[i].IsOpen())
            {
                return m_PackList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The loop wraps the callback so the last pack pops first. For packs [A, B] and callback C,
    /// the call runs B.AutoPop, which continues with A.AutoPop, which continues with C.
    /// </summary>
    public void TryAutoPopPack(int showCount,Action callBack)
    {
        List<FestivalPackBase> tempList = GetAutoPacks(showCount);
        for (int i = 0; i < tempList.Count; i++)
        {
            Action oldStep = callBack;
            FestivalPackBase pack = tempList[i];
            callBack = () => {
                pack.AutoPop(oldStep);
            };
        }

        // When no pack qualifies, the caller's callback runs directly. A null callback is skipped.
        if (callBack != null)
        {
            callBack();
        }
    }

    private List<FestivalPackBase> GetAutoPacks(int showCount)
    {
        List<FestivalPackBase> tempList = new List<FestivalPackBase>();
        for (int i = 0; i < m_PackList.Count; i++)
        {
            if (m_PackList[i].CanAutoPop(showCount) && m_PackList[i].IsOpen())
            {
                tempList.Add(m_PackList[i]);
            }
        }

        return tempList;
    }

    /// <summary>
    /// Stamps the current time as the last daily pop of the matching packs, so the Daily rule in
    /// CanAutoPop skips them for the rest of that local day.
    /// </summary>
    public void ClearAutoPop(EnumOfferType type, bool clearAll = false)
    {
        for (int i = 0; i < m_PackList.Count; i++)
        {
            if (m_PackList[i].GetFestivalType() == type || clearAll)
            {
                LocalStorage.SetGlobalInt("poped_dt_" + m_PackList[i].GetInstanceId(), NewTimeUtils.GetLocalStableTime());
            }
        }
    }

    public void OnNotify(StorePackagePurchasedEvent message)
    {
        TableShop product = message.ShopData;

        bool findInList = false;
        for (int i = 0; i < m_PackList.Count; i++)
        {
            // Every pack is asked, so more than one pack can record the same product.
            if (m_PackList[i].ConfirmProduct(product))
            {
                findInList = true;
            }
        }

        if (findInList == false)//还有一些礼包没有显示出来，但是也需要在网络数据里面判断设值
        {
            var offerList = SingletonPersistent<StorageManager>.Instance.GetStorage().offer.festivalOffers;
            // Searches the saved offers from the end and stops at the first one listing the
            // product, so only one entry is marked. Offers whose pi is null are skipped.
            for (int i = offerList.Count - 1; i >= 0; i--)
            {
                StorageFestivalOffer offer = offerList[i];
                var bFind = offer.pi?.Find(obj => obj.pid == product.product_id);
                if (bFind != null)
                {
                    bFind.dt = (int)GameUtils.GetServerTimeInSecond();
                    bFind.purchased = 1;
                    break;
                }
            }
        }
    }
}
