/*
 * Drives the starter offer popup. It shows the store's starter product with its discount, and an
 * original price worked back from that discount. It shows the remaining time of the open starter
 * pack and closes when the time runs out or that product is bought. Buying goes through the store,
 * or in debug mode grants the reward locally and raises the purchase event itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StarterPackController : UIPopWindow, IEventHandler<StorePackagePurchasedEvent>
{
    public Text TimeText;
    public Text PriceText;
    public Text PriceOriginText;
    public Text OffText;
    
    private StarterPack m_pack;
    private TableShop m_Product;

    private void Start()
    {
        EventManager.Instance.Subscribe<StorePackagePurchasedEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<StorePackagePurchasedEvent>(this);
    }

    protected override void OnOpened(object arg)
    {
        // Null when the starter pack is not open, which leaves the timer blank and the window
        // open.
        m_pack = Singleton<FestivalManager>.Instance.GetPackByType(EnumOfferType.StarterPack) as StarterPack;
        // The product comes from the store, not from the pack's table row.
        m_Product = Singleton<StoreManager>.Instance.getStartProduct();
        int cutback = m_Product.cutback;
        OffText.text = string.Format("-{0}%", cutback);
        string price = Singleton<StoreManager>.Instance.GetLocalPrice(m_Product);
        PriceText.text = price;
        // For example, cutback 20 gives 1 / 0.8 = 1.25, so the original price is the shown price
        // times 1.25. A cutback of 0 gives 1.
        float multi = 1 / (1 - (cutback / 100f));
        PriceOriginText.text = GameUtils.GetOriginLocalPrice(price, m_Product.price, multi);
    }

    private void Update()
    {
        if (m_pack!= null)
        {
            int countdown = m_pack.GetCountDown();
            TimeText.text = Utils.GetLetterTime(countdown);
            if (countdown == 0)
            {
                Close();
            }
        }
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

            // Raising the purchase event lets FestivalManager mark the starter pack as bought and
            // this window's OnNotify close it.
            EventManager.Instance.Trigger<StorePackagePurchasedEvent>().Data(m_Product).TriggerInMainThread();
        }
        else
        {
            Singleton<StoreManager>.Instance.BuyProduct(m_Product);
        }
    }

    public void OnNotify(StorePackagePurchasedEvent message)
    {
        TableShop product = message.ShopData;
        // Only a purchase of this window's own product closes it.
        if (string.Compare(m_Product.product_id,product.product_id) == 0)
        {
            Close();
        }
    }
}
