/*
 * Drives the energy-sale popup for a festival pack. Opening it looks up the shop row for the
 * pack's first product and shows its local price. Each frame it refreshes the remaining time and
 * closes the window when the time reaches zero. A purchase event for that same product also closes
 * it. Buying goes through the store, or in debug mode grants the reward and records the spend in
 * storage before raising the same purchase event itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EnergyBuffPackController : UIPopWindow, IEventHandler<StorePackagePurchasedEvent>
{
    public Text TimeText;
    public Text PriceText;
    private FestivalPack m_pack;
    private TableShop m_Product;

    private void Start()
    {
        EventManager.Instance.Subscribe<StorePackagePurchasedEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<StorePackagePurchasedEvent>(this);
    }

    /// <summary>
    /// arg is expected to be the FestivalPack passed by FestivalPack.OpenWindow. With a null arg
    /// m_pack stays unset, so Update shows no time and never closes the window.
    /// </summary>
    protected override void OnOpened(object arg)
    {
        if (arg == null)
            return;
        m_pack = arg as FestivalPack;
        // Only the first product of the pack is sold here. ProductList is built from the remote
        // product ids, so it needs at least one entry.
        var shopData = m_pack.ProductList[0];
        string pid = shopData.pid;

        m_Product = TableManager.GetShop(obj => obj.product_id == pid);
        // Cleared so no old text shows before the first Update writes the countdown.
        TimeText.text = "";
        var price = Singleton<StoreManager>.Instance.GetLocalPrice(m_Product);
        PriceText.text = price;
        PriceText.resizeTextForBestFit = true;
    }

    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal
               , false, false, null, 0, true);

        if (Singleton<StoreManager>.Instance.useDebugMode()) // 调试模式下客户端影响游戏数据
        {
            GameUtils.ShowReward(m_Product.rewardId, "test purchage", "");

            var adStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().ad;
            if (adStorage.rm != 1)
            {
                adStorage.rm =  1;
            }

            var currencyStorage = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            currencyStorage.tp += m_Product.price;
            currencyStorage.tc += 1;


            SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();

            // Raising the purchase event lets FestivalManager mark the product as bought and lets
            // this window's OnNotify close it.
            EventManager.Instance.Trigger<StorePackagePurchasedEvent>().Data(m_Product).TriggerInMainThread();
        }
        else
        {
            Singleton<StoreManager>.Instance.BuyProduct(m_Product);
        }
    }

    private void Update()
    {
        if (m_pack!= null)
        {
            // GetCountDown is 0 outside the pack's begin–end window, so the window also closes if
            // it is opened before the pack starts.
            int  countdown = m_pack.GetCountDown();
            TimeText.text = Utils.GetTimeString2(countdown);
            if (countdown == 0)
            {
                Close();
            }
        }
    }

    public void OnNotify(StorePackagePurchasedEvent message)
    {
        TableShop product = message.ShopData;
        // Only a purchase of this window's own product closes it. Other products bought while it
        // is open are ignored.
        if (string.Compare(m_Product.product_id,product.product_id) == 0)
        {
            Close();
        }
    }
}
