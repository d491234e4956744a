/*
 * Base behaviour for a store list row. It keeps the shown products, the owning StoreController and
 * the row index, resolves icons from its sprite atlas and handles purchases. Subclasses call
 * Refresh first and then fill their own widgets. A click either goes to StoreManager.BuyProduct
 * or, in debug mode, grants the product locally and updates the stored currency totals. The row
 * index also staggers the show animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using SuperScrollView;

public class StoreItem : LoopListViewItem2
{
    // product
    protected List<TableShop> m_Products;

    // store
    protected StoreController m_StoreController;

    // icon
    public SpriteAtlas m_IconAtlas;

    // anim
    public Animator Animator;
    // private
    private int m_Index;

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="products"></param>
    /// <param name="index"></param>
    public virtual void Refresh(List<TableShop> products, int index, 
        StoreController storeController = null, bool playNormal = false)
    {
        m_Products = products;
        m_Index = index;

        m_StoreController = storeController;
        // Without playNormal no animation starts here; PlayAnimation(false) starts the delayed
        // show.
        if (playNormal) PlayAnimation(true);
    }

    public string GetPrice(TableShop product)
    {
        return Singleton<StoreManager>.Instance.GetLocalPrice(product);
    }

    public void OnProductClicked(TableShop product)
    {
        if (product == null) { return; }
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        //test mode
        if (Singleton<StoreManager>.Instance.useDebugMode())
        {
            
            //钻石
            if (product.productType == 0)
            {
                // In debug mode a single diamond offer (productType 0) only shows a message box,
                // whose callback closes the store through m_StoreController.
                GameUtils.ShowTextureMsgBox(1, product.amount, string.Format(JALDATIX.Localization.L(EnumTextKey.ui_purchase_success), product.amount), () =>
                {
                    m_StoreController.CloseAfterBuyFinished();
                });
            }
            else//钻石套餐
            {
                //领取奖励
                if (m_StoreController)
                {
                    // Packages show their reward, and the callback closes the store only when a
                    // controller was passed to Refresh.
                    GameUtils.ShowReward(product.rewardId, "test purchage", "", () => {
                        m_StoreController.CloseAfterBuyFinished();
                    });
                }
                else
                {
                    GameUtils.ShowReward(product.rewardId, "test purchage");
                }

                //套餐
                Singleton<StoreManager>.Instance.AddBuyedPackId(product.product_id);

                EventManager.Instance.Trigger<StorePackagePurchasedEvent>().Data(product).TriggerInMainThread();
            }
            StorageAd ad = SingletonPersistent<StorageManager>.Instance.GetStorage().ad;

            // The first debug purchase sets ad.rm to 1. If WaitingRemoveAdsIdx is 0 or more, it
            // logs setting button 3 for index 0 or button 4 otherwise, then resets the index to
            // -1.
            if (ad.rm != 1 )
            {
                ad.rm = 1;
                BackgroundDataManager manager = Singleton<BackgroundDataManager>.Instance;
                if(manager.WaitingRemoveAdsIdx >= 0)
                {
                    UIClick uiclick = manager.WaitingRemoveAdsIdx==0? UIClick.UI_SETTING_BUTTON_3: UIClick.UI_SETTING_BUTTON_4;
                    Singleton<LogMan>.Instance.UIClickRecord(uiclick,    "1");
                    manager.WaitingRemoveAdsIdx = -1;
                }
            }



            // Both product kinds then add product.amount diamonds, add the price to currency tp,
            // count one more in tc and request an immediate upload.
            Singleton<DiamondManager>.Instance.AddDiamond(product.amount, "test purchage");
            StorageCurrency cur = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            cur.tp += product.price;
            ++cur.tc;
            SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();
        }
        else
        {
            Singleton<StoreManager>.Instance.BuyProduct(product);
        }
        // Runs on both paths, after the purchase request or the debug grant.
        SingletonPersistent<AdManager>.Instance.SetAdBackground();
    }

    public Sprite GetSprite(string iconName)
    {
        return m_IconAtlas.GetSprite(iconName);
    }

    public void PlayAnimation(bool playNormal)
    {
        if (Animator)
        {
            if (playNormal == false)
            {
                StartCoroutine(DelayShow());
            }
            else
            {
                // Clearing "show" first stops a pending show trigger from firing after the switch
                // to "normal".
                Animator.ResetTrigger("show");
                Animator.SetTrigger("normal");
            }
        }
    }

    private IEnumerator DelayShow()
    {
        // Staggers rows by index: row 4 waits 0.2 seconds before its "show" trigger.
        yield return new WaitForSeconds(0.05f * m_Index);
        Animator.SetTrigger("show");
    }
}
