/*
 * Handles in-app purchases. BuyProduct hands a shop row to MgManager. Results come back either
 * through MGOnBuyNone, which receives a shop id as text, or through Unity IAP's IStoreListener
 * callbacks, where ProcessPurchase validates the receipt in startVerify and maps its product id
 * back to a shop id. Both paths end in OnBuySuccess or OnBuyFailed, and both of those hide the
 * loading indicator. OnBuySuccess grants diamonds or a package, sets the ad removal flag and adds
 * to the stored spending totals. OnInitialized fills the localized price dictionaries and stores
 * the extension provider, so those are only available after it has run.
 */
using Games.Scripts.MgSdk;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using JALDATIX.Framework;
using static JALDATIX.Localization;

public class UnityChannelPurchaseReceipt
{
    public string storeSpecificId;
    public string transactionId;
    public string orderQueryToken;

    public string json;
    public string signature;
    public string error;
}

public class StoreManager: Singleton<StoreManager>, IStoreListener
{
    private IStoreController _unityStoreController;
    private IExtensionProvider _unityExtensionProvider;

    /// <summary>
    /// Keyed by product id; BuyProduct refuses to start a purchase for any id present here.
    /// </summary>
    private Dictionary<string, Product> _purchasingDic;
    /// <summary>
    /// Filled by OnInitialized from store metadata; it is null until then and empty in the editor,
    /// and GetLocalPrice falls back to the table price in both cases.
    /// </summary>
    private Dictionary<string, string> _localizedPriceDic;
    private Dictionary<string, string> _localizedProductNameDic;
    private Dictionary<string, float> _localizedPriceMoneyDic;

    private string gpOrderId;

    private bool gpDisconnectFlag = false;

    private bool purchaseInProgress = false;

    private bool isPaymentInited = false;

    /// <summary>
    /// Built on first use in startVerify and then reused for every later receipt.
    /// </summary>
    private CrossPlatformValidator _validator = null;

    private StoreDaily m_StoreDaily;

    public bool useDebugMode()
    {
        return false;
    }
    private bool isDebugMode = true;

    public StoreManager()
    {
       _purchasingDic = new Dictionary<string, Product>();
    }

    public void initPurchaseData()
    {
    }

    //############### purchase item ##################
    public void BuyProduct(TableShop table)
    {
        // A product already in progress shows a message and starts nothing new.
        if (_purchasingDic.ContainsKey(table.product_id))
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.product_still_purchasing);
            return;
        }
        purchaseInProgress = true;
        Singleton<UIManager>.Instance.ShowIndicator();

        // 达到付费等级后购买时用 IAP
        int newestLevel = GameUtils.GetNewestLevel(SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy);
        // The payment route depends on progress: with mgPayLevel 20, a player whose newest level
        // is 25 passes iapShow true, while one at level 10 passes false.
        bool iapShow = newestLevel >= Config.mgPayLevel;
        MgManager.instance.BuyProduct(table.product_id, table.id, iapShow);
    }
    
    private void OnBuyFailed()
    {
        Singleton<UIManager>.Instance.HideIndicator();
        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_purchase_ios_fail);
        return;
    }

    private void OnBuySuccess(int shopId)
    {
        Singleton<UIManager>.Instance.HideIndicator();
        StorageAd ad = SingletonPersistent<StorageManager>.Instance.GetStorage().ad;
        // Any successful purchase sets the stored ad removal flag; this block runs only while rm
        // is not yet 1.
        if (ad.rm != 1)
        {
            ad.rm = 1; // is removed adds

            BackgroundDataManager dataManager = Singleton<BackgroundDataManager>.Instance;
            // A non-negative index means a package unlock was waiting. 0 logs the right button and
            // any other value logs the left, and resetting to -1 keeps it from being logged twice.
            if (dataManager.WaitingRemoveAdsIdx >= 0)
            {
                UIClick clickButton = dataManager.WaitingRemoveAdsIdx == 0 ? UIClick.BTN_USERPACKAGE_UNLOCK_RIGHT : UIClick.BTN_USERPACKAGE_UNLOCK_LEFT;
                LogMan.Instance.UIClickRecord(clickButton, "1");
                dataManager.WaitingRemoveAdsIdx = -1;
            }
        }

        TableShop shopData = TableManager.GetShopByID(shopId);
        // currency item
        if (shopData.productType == (int)ProductType.Currency)
        {
            Singleton<DiamondManager>.Instance.AddDiamond(shopData.amount, "iap");
            SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();
            // The success box with the diamond icon waits for the common atlas to load, so it can
            // appear after this method has returned.
            ResourceManager.LoadCommonAtlas((atlas) =>
            {
                int realDiamondNum = shopData.amount;
                string text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_purchase_success), realDiamondNum);

                List<Props> reward = new List<Props>();
                Props props = new Props();
                props.amount = shopData.amount;
                props.id = (int)ItemType.Diamond;
                reward.Add(props);

                Singleton<UIManager>.Instance.ShowTextureMsgBox(reward, text);
            });
        }
        // items package
        else
        {
            // Listeners receive the shop row on the main thread.
            EventManager.Instance.Trigger<StorePackagePurchasedEvent>().Data(shopData).TriggerInMainThread();
            string text = L("ui_iap_success_desc");
            GameUtils.ShowReward(shopData.rewardId, "iap", text);
            // Records the package id as bought; AddBuyedPackId skips ids already listed.
            AddBuyedPackId(shopData.product_id);
        }

        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        UnityEngine.Debug.LogFormat("currency tp:{0}, shop price:{1}", currency.tp, shopData.price);
        // tp sums the table prices of all purchases and tc counts them: a tp of 4.99 after a 9.99
        // purchase becomes 14.98, and tc goes up by one.
        float addValue = currency.tp+shopData.price;
        currency.tp = addValue;
        currency.tc += 1;
        UnityEngine.Debug.LogFormat("currency tp:{0}", currency.tp);
        Singleton<LogMan>.Instance.PurchaseRecord(shopData.product_id, shopData.price);
    }

    public void AddBuyedPackId(string pid)
    {
        List<string> lst = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.dp;
        // Keeps the list free of duplicates, so buying the same package again adds nothing.
        if (!lst.Contains(pid))
        { 
            lst.Add(pid);
             SingletonPersistent<StorageManager>.Instance.GetStorage().currency.dp = lst;
        }
    }

    public string GetLocalPrice(TableShop product)
    {
        // Default text is a dollar sign before the table price, for example $4.99. It is used
        // until the store has supplied a localized string for this product id.
        string localPrice = string.Format("${0}", product.price);
        string overridePrice = null;
        if (_localizedPriceDic != null && _localizedPriceDic.TryGetValue(product.product_id, out overridePrice))
        {
            localPrice = overridePrice;
        }
        return localPrice;
    }
    
    public StoreDaily GetStoreDaily()
    {
        // Created on first request; after DeletaStoraDaily clears it, the next call builds a fresh
        // one.
        if (m_StoreDaily == null)
        {
            m_StoreDaily = new StoreDaily();
        }
        return m_StoreDaily;
    }

    public void DeletaStoraDaily()
    {
        m_StoreDaily = null;
    }

    //create function to get package data through interface
    public TableShop getStartProduct()
    {
        return TableManager.GetShopByID(13);
    }

    /// ============ IStoreListener =============
    //IStoreController
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        UnityEngine.Debug.Log(string.Format("iap_test init failed error: {0}", error)); 
        // Each reason is only logged, and isPaymentInited stays false.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown: // initialize method not called

              break;
            case InitializationFailureReason.PurchasingUnavailable: // not authorized to make purchase
                UnityEngine.Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable: // product category none available for purchase
                UnityEngine.Debug.Log("No products available for purchase!");
                break;

        }
    }

    //IStoreController
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        UnityEngine.Debug.Log("purchase success , productId == " + args.purchasedProduct.definition.id);

        //unity iap verify
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            startVerify(args);
        }
        else 
        {
            Singleton<UIManager>.Instance.HideIndicator();
        }
        // Complete is returned in every case, including failed validation, so Unity IAP treats the
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    private void startVerify(PurchaseEventArgs args)
    {
        if (_validator == null)
            _validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            int shopID = -1;
            // Validate throws IAPSecurityException for a receipt that fails checking; the empty
            // catch lets that fall through to OnBuyFailed.
            IPurchaseReceipt[] result = _validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt != null)
                {
                    // Only receipts for the purchased product count, and only with a transaction
                    // id unless Config.IsDebug is set.
                    if (productReceipt.productID == args.purchasedProduct.definition.id)
                    {
                        if (!string.IsNullOrEmpty(productReceipt.transactionID) || Config.IsDebug)
                        {
                            List<TableShop> shopList = TableManager.GetShopList();
                            // Google Play and Apple receipts go through the same lookup, matching
                            // the receipt's product id against each shop row's product_id.
                            GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                            if (google != null)
                            {
                                foreach(TableShop shop in shopList)
                                {
                                    if (shop.product_id == productReceipt.productID)
                                    {
                                        shopID = shop.id;
                                        break;
                                    }
                                }
                            }
                            AppleInAppPurchaseReceipt continueApple = productReceipt as AppleInAppPurchaseReceipt;
                            if (continueApple != null)
                            {
                                foreach(TableShop shop in shopList)
                                {
                                    if (shop.product_id == productReceipt.productID)
                                    {
                                        shopID = shop.id;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Shop ids must be positive to count. If no receipt matched, shopID is still -1 and
            // the purchase is reported as failed.
            if (shopID > 0)
            {
                OnBuySuccess(shopID);
                return;
            }
        }
        catch (IAPSecurityException)
        {
        }
        OnBuyFailed();
    }

    //meow用结果
    public void MGOnBuyNone(bool success, string message)
    {
        // message carries the shop id as text: "12" grants shop 12, while a failed call, "abc" or
        // "0" all end in OnBuyFailed.
        if (success)
        {
            int shopId = -1;
            bool convertValue = int.TryParse(message, out shopId);
            if (convertValue && shopId > 0)
            {
                OnBuySuccess(shopId);
                return;
            }
        }
        OnBuyFailed();
    }

    //IStoreController
    public void OnPurchaseFailed(Product unityProduct, PurchaseFailureReason failureReason)
    {
        if (this.purchaseInProgress == true)
        {
            this.purchaseInProgress = false;
        }

        // Relies on OnInitialized having stored the extension provider.
        ITransactionHistoryExtensions extension = this._unityExtensionProvider.GetExtension<ITransactionHistoryExtensions>();
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", unityProduct.definition.storeSpecificId, failureReason));
        
        Debug.Log("Store specific error code: " + extension.GetLastStoreSpecificPurchaseErrorCode().ToString());

        string storestr = "error code:" + extension.GetLastStoreSpecificPurchaseErrorCode().ToString();
        var chargestr = unityProduct.definition.id;

        if (extension.GetLastPurchaseFailureDescription() != null)
        {
            Debug.Log("Purchase failure description message: " + extension.GetLastPurchaseFailureDescription().message);
        }

        // Ends like every other failure, hiding the indicator and showing the purchase failed
        // message.
        OnBuyFailed();
    }

    //IStoreController
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _unityStoreController = controller;
        _unityExtensionProvider = extensions;

        _localizedPriceDic = new Dictionary<string, string>();
        _localizedProductNameDic = new Dictionary<string, string>();
        _localizedPriceMoneyDic = new Dictionary<string, float>();

        // In the editor the dictionaries stay empty, so prices fall back to table values.
        if (!Application.isEditor)
        {
            foreach (Product pro in controller.products.all)
            {
                Debug.Log("product id from store = " + pro.definition.id);
                _localizedPriceDic[pro.definition.id] = pro.metadata.localizedPriceString;
                _localizedProductNameDic[pro.definition.id] = pro.metadata.localizedTitle;
                // localizedPrice is a decimal and is narrowed to float here.
                _localizedPriceMoneyDic[pro.definition.id] = (float)pro.metadata.localizedPrice;

            }
        }
 
        // Set only here, once the store controller and product data are in place.
        isPaymentInited = true;
    }
    private void OnBillingServiceUnavailable()
    {
        Debug.Log("Unable to connect to the Google Play Billing service. User may not have a Google account on their device.");
        // Records that the Google Play billing service could not be reached.
        gpDisconnectFlag = true;
    }
}
