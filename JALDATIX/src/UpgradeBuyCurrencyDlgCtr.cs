using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "not enough coins" dialog of the upgrade window: shows the coins and medals an upgrade lacks
/// and their price in diamonds (from the props table); Buy pays the diamonds, grants the shortfall
/// and runs the upgrade.
/// </summary>
public class UpgradeBuyCurrencyDlgCtr : UISubPopWindow
{
    public GameObject m_CoinNode;
    public Text m_TextCoin;
    public GameObject m_MedalNode;
    public Text m_TextMedal;
    public Text m_TextCost;

    private int m_NeedCoin;
    private int m_NeedMedal;
    private int m_TotalCost;
    private Action m_OnUpgrade;
    private Action m_OnUpgradeEffect;

    /// <summary>
    /// needCoin and needMedal are the shortfalls (0 when there is enough); after a purchase onUpgrade runs,
    /// then onUpgradeEffect.
    /// </summary>
    public void Init(int needCoin, int needMedal, Action onUpgrade, Action onUpgradeEffect)
    {
        m_NeedCoin = Mathf.Max(0, needCoin);
        m_NeedMedal = Mathf.Max(0, needMedal);
        m_OnUpgrade = onUpgrade;
        m_OnUpgradeEffect = onUpgradeEffect;
        m_TotalCost = DiamondPrice(PropsID.Coin, m_NeedCoin) + DiamondPrice(PropsID.Medal, m_NeedMedal);

        if (m_CoinNode)
            m_CoinNode.SetActive(m_NeedCoin > 0);
        if (m_TextCoin)
            m_TextCoin.text = m_NeedCoin.ToString();
        if (m_MedalNode)
            m_MedalNode.SetActive(m_NeedMedal > 0);
        if (m_TextMedal)
            m_TextMedal.text = m_NeedMedal.ToString();
        if (m_TextCost)
            m_TextCost.text = m_TotalCost.ToString();
    }

    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // Too few diamonds: the store is offered and this dialog stays open.
        if (m_TotalCost > 0 && Singleton<DiamondManager>.Instance.GetDiamond() < m_TotalCost)
        {
            GameUtils.PopWindowWhenGemNotEnough();
            return;
        }

        if (m_NeedCoin > 0)
            Singleton<CurrencyManager>.Instance.IncProps(PropsID.Coin, m_NeedCoin, "upgrade_exchange");
        if (m_NeedMedal > 0)
            Singleton<CurrencyManager>.Instance.IncProps(PropsID.Medal, m_NeedMedal, "upgrade_exchange");
        if (m_TotalCost > 0)
            Singleton<DiamondManager>.Instance.CostDiamond(m_TotalCost, "upgrade_exchange");
        EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();

        if (m_OnUpgrade != null)
            m_OnUpgrade();
        if (m_OnUpgradeEffect != null)
            m_OnUpgradeEffect();

        OnBtnClose();
    }

    /// <summary>
    /// Diamonds for amount of a prop at its table price, rounded up; 0 for an unknown prop.
    /// </summary>
    private static int DiamondPrice(int propsId, int amount)
    {
        if (amount <= 0)
            return 0;
        TableProps props = TableManager.GetPropsByID(propsId);
        return props != null ? Mathf.CeilToInt(amount * props.price) : 0;
    }
}
