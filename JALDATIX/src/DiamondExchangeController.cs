/*
 * Confirms a purchase of several props paid in diamonds. SetData takes pairs of prop ID and count
 * and prices each prop from the props table. It fills one icon per prop, reusing m_Item for the
 * first and cloning it for the rest, and shows the summed cost. OnBuy checks the balance, grants
 * the props, deducts the total with the log reason and parameter stored by SetData, raises a
 * diamond currency change event and closes. Props missing from the table or not priced in diamonds
 * are logged and skipped, both in the cost and in the grant.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System;
using JALDATIX.Framework;

public class DiamondExchangeController : UISubPopWindow
{
    public Button m_ButtonBuy;
    public Transform m_LayoutTransform;
    public SpriteNumber m_Item;
    public Text m_TextDesc;
    public Text m_TextTitle;
    public Text m_TextCost;

    Action onBuySuccessed;
    /**
     * 钻石道具的价格类型
     */
    readonly static private int PriceTypeDiamond = 1;
    /**
     * 需要花费的钻石总额
     */
    int m_TotalCost = 0;
    /**
     * 需购买的道具的数量
     * K: 道具 ID
     * V: 数量
     */
    Dictionary<int, int> m_propsMap = null;
    // 购买失败回调
    private Action onBuyFail;

    public void SetData(Dictionary<int, int> propsMap, string title, string desc, Action onBuyCallback, string logReason, string logParam, Action onBuyFailCallback = null)
    {
        onBuySuccessed = onBuyCallback;
        onBuyFail = onBuyFailCallback;
        m_propsMap = propsMap;
        this.logReason = logReason;
        this.logParam = logParam;

        // With no common atlas the icons get a null sprite, but their counts still show.
        SpriteAtlas atlas = SingletonPersistent<GameManager>.Instance.CommonAtlas;
        bool use = true;
        foreach (var propKV in propsMap)
        {
            var props = TableManager.GetPropsByID(propKV.Key);
            // The cost per prop is count times price, rounded up: 3 items at 1.5 give 4.5, which
            // becomes 5. SetData adds each rounded amount to m_TotalCost and never resets it.
            if (props != null)
            {
                if (props.priceType != PriceTypeDiamond)
                {
                    Debug.LogErrorFormat("Error: PriceType must be Diamond. props id = {0}", props.id);
                    continue;
                }

                // 计算花费额
                m_TotalCost += Mathf.CeilToInt(propKV.Value * props.price);
                
                // 生成图标
                SpriteNumber instance = null;
                // The first valid prop fills the existing m_Item; each later one gets a clone,
                // parented to m_LayoutTransform without keeping its world position.
                if (use)
                {
                    instance = m_Item;
                    use = false;
                }
                else
                {
                    // clone m_Item
                    instance = Instantiate(m_Item.gameObject).GetComponent<SpriteNumber>();
                    instance.transform.Reset();
                    instance.transform.SetParent(m_LayoutTransform, false);
                }
                // 显示图标
                Sprite icon = atlas != null ? atlas.GetSprite(props.icon) : null;
                instance.Show(icon, propKV.Value);
            }
        }

        // 显示数据
        m_TextCost.text = m_TotalCost.ToString();
        m_TextDesc.text = desc;
        m_TextTitle.text = title;
    }

    private string logReason = "";
    private string logParam = "";

    public void OnBuy()
    {
        // There is nothing to buy until SetData has run.
        if (m_propsMap == null)
        {
            return;
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // 检查钻石是否足够
        if (m_TotalCost > 0 && Singleton<DiamondManager>.Instance.GetDiamond() < m_TotalCost)
        {
            // If the total is positive and the balance is short, the outcome depends on the
            // failure callback. With none, a not-enough-gems popup opens and this window stays
            // open. Otherwise the callback runs and the window closes. A zero total skips this
            // check.
            if (onBuyFail == null)
            {
                GameUtils.PopWindowWhenGemNotEnough();
            }
            else
            {
                onBuyFail();
                OnBtnClose();
            }
            return;
        }

        // 扣除钻石，添加道具
        foreach (var propKV in m_propsMap)
        {
            // Uses the same filter as SetData, so the props granted are the ones that were priced.
            var props = TableManager.GetPropsByID(propKV.Key);
            if (props != null)
            {
                if (props.priceType != PriceTypeDiamond)
                {
                    Debug.LogErrorFormat("Error: PriceType must be Diamond. props id = {0}", props.id);
                    continue;
                }

                // 添加道具
                Singleton<CurrencyManager>.Instance.IncProps(propKV.Key, propKV.Value);
            }
        }
        // 扣除钻石
        Singleton<DiamondManager>.Instance.CostDiamond(m_TotalCost, logReason, logParam);
        // 触发货币变化事件
        EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();

        // The success callback runs after the balance change and the event, then the window
        // closes.
        if (onBuySuccessed!=null)
        {
            onBuySuccessed();
        }

        OnBtnClose();
    }
}
