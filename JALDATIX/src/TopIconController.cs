/*
 * Base top-bar counter for one currency type. Init loads the current value on enable and on start.
 * While active, each CurrencyChangedEvent for its type, or for All, tweens the text from the last
 * shown value to the new one and fires an add or minus animator trigger. Coin and diamond gains
 * also play a sound. Energy events go to the virtual Refresh, which subclasses override, and the
 * click handlers open the store or show tips.
 */
using UnityEngine;
using UnityEngine.UI;
public class TopIconController : MonoBehaviour, IEventHandler<CurrencyChangedEvent>
{
    public CurrencyChangedEvent.CurrencyType m_Type;
    public Animator m_Animator;
    public Text CountText;
    public GameObject m_Effect;
    public int SortingOrder;
    public GameObject m_TipNode;//提示的节点
    /// <summary>
    /// Value currently shown, used as the start of the next tween.
    /// </summary>
    int lastCount = 0;

    protected void Awake()
    {
        if (m_Animator == null)
        {
            // Falls back to an Animator on the same object when none is assigned.
            m_Animator = GetComponent<Animator>();
        }
    }

    protected void Start()
    {
        EventManager.Instance.Subscribe<CurrencyChangedEvent>(this);
        if (m_Effect != null)
        {
            var ps  = m_Effect.GetComponent<ParticleSystem>();
            var r = ps.GetComponent<Renderer>();
            // Adds SortingOrder to the particle renderer's existing sorting order.
            r.sortingOrder += SortingOrder;
        }
        Init();
    }

    protected void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<CurrencyChangedEvent>(this);
    }

    private void OnEnable()
    {
        // Events are ignored while the object is inactive, so values are reloaded from the
        // managers whenever it is enabled again.
        Init();
    }

    public virtual void ShowAnimation(bool isMinus)
    {
        if (m_Animator != null)
        {
            if (!isMinus)
            {
                // Resets the opposite trigger so that one still pending cannot fire after this
                // change.
                m_Animator.ResetTrigger("minus");
                m_Animator.SetTrigger("add");
            }
            else
            {
                m_Animator.ResetTrigger("add");
                m_Animator.SetTrigger("minus");
            }
        }
    }

    public virtual void SetCount(int count)
    {
        lastCount = count;
        CountText.text = count.ToString();
    }

    /// <summary>
    /// Tweens from lastCount to the new value over 0.3 s. lastCount updates at once, so a second
    /// change during a tween starts from the new target rather than the number on screen. Equal
    /// values still tween but fire no trigger.
    /// </summary>
    public virtual void ShowTextAnimation(int to)
    {
        var from = lastCount;
        lastCount = to;
        if (to != from)
        {
            ShowAnimation(to < from);
        }
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", from, 
                "to", to,
                "time",0.3f,
                "onupdatetarget", gameObject,
                "onupdate","OnTexUpdate"
            ));
        // Sounds play only for increases, and only for coin and diamond.
        if (from < to)
        {
            switch (m_Type)
            {
                case CurrencyChangedEvent.CurrencyType.Coin:
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ResCoinAdd);
                    break;
                case CurrencyChangedEvent.CurrencyType.Diamond:
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ResGemAdd);
                    break;
            }
        }
    }

    public virtual void Refresh()
    {

    }

    /// <summary>
    /// iTween's onupdate calls this by name, so renaming it stops the text updating.
    /// </summary>
    void OnTexUpdate(int value){
        CountText.text = value.ToString();
    }

    public void OnDiamond()
    {
        Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>("store/Prefabs/store", null, StoreTableType.Diamond);
    }

    public void OnCoin()
    {
        TipText.Create(TipType.Down, JALDATIX.Localization.L(EnumTextKey.UI_top_coins_desc), m_TipNode ? m_TipNode.transform.position : gameObject.transform.position);
    }

    public void OnEnergy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        EnergyManager _energyMgr = Singleton<EnergyManager>.Instance;
        // Energy is brought up to date before the full or unlimited test.
        _energyMgr.FitEnergy();
        if (_energyMgr.IsEnergyFull() || _energyMgr.IsEnergyUnlimit())
        {
            Singleton<UIManager>.Instance.ShowMsgBox(JALDATIX.Localization.L("ui_energy_flowtips_fill"), JALDATIX.Localization.L(EnumTextKey.common_ok), null, true);
        }
        else   //打开能量购买界面
        {
            // Opens the energy store unless it is already the top popup, so repeated taps don't
            // stack it.
            if (Singleton<UIManager>.Instance.GetTopPopWindow() == null ||
                (Singleton<UIManager>.Instance.GetTopPopWindow() != null &&
                Singleton<UIManager>.Instance.GetTopPopWindow().name != "store/Prefabs/Buy_life"))
            {
                Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_ENERGY_STORE_OPEN);
                Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>("store/Prefabs/Buy_life");
            }
        }
    }


    public void OnDisplayTip()
    {
        if (m_Type == CurrencyChangedEvent.CurrencyType.Coupon)
        {
            TipText.Create(TipType.Down, JALDATIX.Localization.L(EnumTextKey.common_tips_needvoucher), m_TipNode ? m_TipNode.transform.position : gameObject.transform.position);
        }
    }



    public void OnNotify(CurrencyChangedEvent msg)
    {
        // Inactive counters ignore changes; Init in OnEnable catches up later.
        if (gameObject == null || gameObject.activeInHierarchy == false)
        {
            return;
        }
        if (msg.type == CurrencyChangedEvent.CurrencyType.All || msg.type == m_Type)
        {
            switch (m_Type)
            {
                case CurrencyChangedEvent.CurrencyType.Coin:
                    this.ShowTextAnimation(Singleton<CoinManager>.Instance.GetCoin());
                    break;
                case CurrencyChangedEvent.CurrencyType.Diamond:
                    this.ShowTextAnimation(Singleton<DiamondManager>.Instance.GetDiamond());
                    break;
                case CurrencyChangedEvent.CurrencyType.Coupon:
                    this.ShowTextAnimation(Singleton<CurrencyManager>.Instance.GetCoupon());
                    break;
                // Energy is routed to Refresh, which is empty in the base class and overridden by
                // TopEnergyController.
                case CurrencyChangedEvent.CurrencyType.Energy:
                    this.Refresh();
                    break;
                case CurrencyChangedEvent.CurrencyType.Medal:
                    this.ShowTextAnimation(Singleton<MedalManager>.Instance.GetMedal());
                    break;
            }

        }

    }

    protected virtual void Init()
    {
        // Energy has no case here; energy counters set their text through Refresh instead.
        switch (m_Type)
        {
            case CurrencyChangedEvent.CurrencyType.Coin:
                this.SetCount(Singleton<CoinManager>.Instance.GetCoin());
                break;
            case CurrencyChangedEvent.CurrencyType.Diamond:
                this.SetCount(Singleton<DiamondManager>.Instance.GetDiamond());
                break;
            case CurrencyChangedEvent.CurrencyType.Coupon:
                this.SetCount(Singleton<CurrencyManager>.Instance.GetCoupon());
                break;
            case CurrencyChangedEvent.CurrencyType.Medal:
                this.SetCount(Singleton<MedalManager>.Instance.GetMedal());
                break;
        }
    }
}
