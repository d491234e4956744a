/*
 * Represents a one-time starter offer defined by the offer table. Its countdown starts the first
 * time the countdown is read, and that start time is saved in storage. It is open while the player
 * passes the table level, the server switch allows it, time remains, and it has not been bought.
 * Buying any product in the table row's product list sets the saved purchase flag.
 */
using System;
using UnityEngine;

public class StarterPack : FestivalPackBase
{
    /// <summary>
    /// Stays true when the server sends no switch flags.
    /// </summary>
    private bool m_ServerFlag = true;
    
    public StarterPack(TableOffer offerCfg)
        :base(offerCfg)
    {
        // A fixed id, so pop records are shared by every starter pack object.
        m_InstanceId = "starter_pack";
        SwitchFlag flag = Singleton<BackgroundDataManager>.Instance.GetServerSwitchFlag();
        if (flag != null) {
            m_ServerFlag = flag.starterPack == 1;
        }
        EntranceId = offerCfg.entranceId;
    }

    public override bool IsOpen()
    {
        if (IsUnlock() == false) 
        {
            return false;
        }

        if (m_ServerFlag == false)
        {
            return false;
        }

        if (GetCountDown() <= 0) 
        {
            return false;
        }

        if (IsPurchased() == true) 
        {
            return false;
        }

        return true;
    }

    public override int GetCountDown()
    {
        StorageStarterOffer starter = SingletonPersistent<StorageManager>.Instance.GetStorage().offer.starter;
        int startTime = starter.dt;
        int curTime = NewTimeUtils.GetLocalStableTime();
        //首次进入游戏打开
        if (startTime == 0)
        {
            // IsOpen calls this too, so the start time can be saved before any window is shown.
            starter.dt = curTime;
            startTime = curTime;
        }

        // For example, a duration of 86400 read 3600 seconds after the start leaves 82800. The
        // result never goes below 0.
        return Mathf.Max(0, startTime + m_OfferCfg.duration - curTime);
    }

    public override void OpenWindow(Action callBack)
    {
        if (IsOpen())
        {
            // No argument is passed; the starter window looks up its pack and product itself.
            Singleton<UIManager>.Instance.OpenPopWindow("sale/Prefabs/first_charge", null, null, callBack);
        }
        else
        {
            base.OpenWindow(callBack);
        }
    }

    public override bool ConfirmProduct(TableShop product)
    {
        for (int i = 0; i < m_OfferCfg.productList.Length; i++)
        {
            if (m_OfferCfg.productList[i] == product.product_id)
            {
                SetPurchased();
                return true;
            }
        }
        return false;
    }

    private bool IsUnlock()
    {
        return GameUtils.IsPassLevel(m_OfferCfg.limit, true);
    }

    private bool IsPurchased()
    {
        return SingletonPersistent<StorageManager>.Instance.GetStorage().offer.starter.buy == 1;
    }

    private void SetPurchased()
    {
        SingletonPersistent<StorageManager>.Instance.GetStorage().offer.starter.buy = 1;
        SingletonPersistent<StorageManager>.Instance.SetDirty(true);
    }
}
