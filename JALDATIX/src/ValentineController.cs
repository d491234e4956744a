/*
 * Drives the Valentine popup for the FestivalPack passed in. It shows the pack's first product,
 * with twice the local price as the original price, and a countdown that closes the window at
 * zero. It also shows a remaining stock figure that is simulated. For every half hour since the
 * pack began, a random amount within configured bounds is subtracted, never going below a
 * configured floor. The stage and count are kept in local storage per pack instance. Purchase and
 * close handling match the other sale windows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;

public class ValentineController : UIPopWindow, IEventHandler<StorePackagePurchasedEvent>
{
    /// <summary>
    /// Read from the global config's JSON. min and max bound the drop per half hour, maxTotal is
    /// the starting count and minTotal the floor.
    /// </summary>
    [Serializable]
    public class ValentineCfg
    {
        public int maxTotal;
        public int minTotal;
        public int min;
        public int max;
    }

    /// <summary>
    /// Saved as JSON per pack instance. stage is the last half-hour index applied and count the
    /// last remaining amount shown.
    /// </summary>
    [Serializable]
    public class ValentineStorage
    {
        public int stage;
        public int count;
    }

    public Text TimeText;
    public Text PriceText;
    public Text PriceOriginText;
    public Text OffText;
    public Text TitleText;
    public Text DescText;

    private readonly string VALENTINESTORAGE = "valentine";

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

    protected override void OnOpened(object arg)
    {
        if (arg == null)
            return;
        m_pack = arg as FestivalPack;
        // The 50% label matches the factor 2 used for the original price below.
        OffText.text = string.Format("50%\n{0}", JALDATIX.Localization.L(EnumTextKey.UI_packdesc_off));
        string pid = m_pack.ProductList[0].pid;
        m_Product = TableManager.GetShop(obj => obj.product_id == pid);
        TimeText.text = "";
        SetDescText();
        string price = Singleton<StoreManager>.Instance.GetLocalPrice(m_Product);
        PriceText.text = price;
        PriceOriginText.text = GameUtils.GetOriginLocalPrice(price, m_Product.price, 2);
        PriceText.resizeTextForBestFit = true;
        PriceOriginText.resizeTextForBestFit = true;
    }

    private void SetDescText()
    {
        var valentineCfg  = JsonUtility.FromJson<ValentineCfg>(Singleton<Globals>.Instance.V.valentineCfg);
        // The key joins "valentine" with the instance id, so a new festival window starts again
        // from maxTotal.
        string data = LocalStorage.GetGlobalString(VALENTINESTORAGE + m_pack.GetInstanceId(),"");
        ValentineStorage vs = new ValentineStorage();
        if (!string.IsNullOrEmpty(data))
            vs = JsonUtility.FromJson<ValentineStorage>(data);
        // For example, 4000 seconds after BeginTime gives index 2, because 4000 / 1800 is integer
        // division.
        var idx = Mathf.FloorToInt(((int)GameUtils.GetServerTimeInSecond() - m_pack.BeginTime)/1800);
        // One random value is drawn per opening and applied to every half hour missed since the
        // saved stage.
        int randPurchase = UnityEngine.Random.Range(valentineCfg.min,valentineCfg.max+1);
        var gap = idx - vs.stage;
        var sub = gap * randPurchase;
        // For example, with maxTotal 100, minTotal 10, nothing saved, index 2 and a random value
        // of 3, sub is 6 and remain is max(94, 10) = 94. A saved count of 0 is treated as a fresh
        // start from maxTotal.
        int remain = Mathf.Max((vs.count == 0 ? valentineCfg.maxTotal : vs.count)  - (sub), valentineCfg.minTotal);
        // When offline, the saved stage and count are kept unchanged, so the stock does not drop
        // while offline.
        if(!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline())
        {
            remain =vs.count;
            idx = vs.stage;
        }
        vs.stage = idx;
        vs.count = remain;
        // Shown as remaining over maxTotal, for example "94/100".
        DescText.text = string.Format(JALDATIX.Localization.L(EnumTextKey.UI_limitedpack_amount),remain+"/"+valentineCfg.maxTotal);
        LocalStorage.SetGlobalString(VALENTINESTORAGE + m_pack.GetInstanceId(),JsonUtility.ToJson(vs));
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

            // Raising the purchase event lets FestivalManager mark the product as bought and this
            // window's OnNotify close it.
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
        // Only a purchase of this window's own product closes it.
        if (string.Compare(m_Product.product_id,product.product_id) == 0)
        {
            Close();
        }
    }
}
