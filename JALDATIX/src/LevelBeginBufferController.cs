/*
 * Runs one booster slot on the level-start screen. Init maps the slot's BufferType to a fixed prop
 * id and, for all types except DoubleCoins, a timed buff id and an unlimited prop id. Refresh
 * reads the props table, inventory and buff end time to pick among locked, timed-unlimited, owned,
 * empty and chosen looks. OnClick toggles the choice or opens the store, and Update counts a
 * running timed buff down. CheckUse spends or records the chosen booster and writes its state into
 * the level props info from BackgroundDataManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.U2D;

public class LevelBeginBufferController : MonoBehaviour
{
    public GameObject m_LockNode;
    public GameObject LockNormalBg;
    public GameObject LockHardBg;

    public GameObject m_CommonNode;
    public Image CommonImage;
    public GameObject CommonNormalBg;
    public GameObject CommonHardBg;

    public GameObject NormalHighLightBg;
    public GameObject HardHighLightBg;

    public Text m_CountText;
    public GameObject m_AddNode;
    public GameObject m_ChooseNode;
    public GameObject m_HaveNode;
    public GameObject m_RecommendNode;
    private Animator m_RecommendAnimator;
    /// <summary>
    /// Unused is the default, so no slot shows as recommended until SetRecommendType names its
    /// type.
    /// </summary>
    private BufferType m_RecommendType = BufferType.Unused;

    public GameObject m_UnlimitedNode;
    public Text m_UnlimitedText;

    public enum BufferType
    {
        SupperCook,
        DoubleCoins,
        InstanceCook,
        FastFeet,
        Count,
        Unused,
    }

    public BufferType m_Type;

    private bool m_InGuide;
    private int m_LevelId;
    private int m_Id;
    /// <summary>
    /// -1 means no timed buff. DoubleCoins keeps this value, so every m_BuffId &gt; 0 check skips
    /// the buff path for that type.
    /// </summary>
    private int m_BuffId = -1;
    protected int m_Count;
    protected bool m_Choose;
    private StorageProps m_Prop;
    private TableProps m_PropsData;
    private bool m_IsHard = false;
    private TipText m_TipText;

    //自身限时魔法无限的buffEndTime到期时间
    private int m_BuffEndTime;
    private int m_UnlimitedPropId;

    /// <summary>
    /// Compared with buff end times; the difference is shown as the seconds left.
    /// </summary>
    private int Now {
        get {
            return NewTimeUtils.GetLocalStableTime();
        }
    }

    /// <summary>
    /// Must run before Refresh or OnClick, since it caches the recommend animator and sets the ids
    /// they use. Count and Unused match no case and leave m_Id at 0.
    /// </summary>
    public virtual void Init(int levelId)
    {
        m_LevelId = levelId;
        m_RecommendAnimator = m_RecommendNode.GetComponent<Animator>();
        m_RecommendNode.SetActive(false);

        switch (m_Type)
        {
            case BufferType.SupperCook:
                m_Id = 6;
                m_BuffId=2;
                m_UnlimitedPropId = 20;
                break;
            case BufferType.DoubleCoins:
                m_Id = 7;
                break;
            case BufferType.InstanceCook:
                m_Id = 8;
                m_BuffId = 3;
                m_UnlimitedPropId = 21;
                break;
            case BufferType.FastFeet:
                m_Id = 9;
                m_BuffId = 4;
                m_UnlimitedPropId = 22;
                break;
        }
    }

    /// <summary>
    /// Chosen slots get neither common background here; Refresh and OnClick show the matching
    /// highlight background for them instead.
    /// </summary>
    public void SetIsHard(bool isHard)
    {
        m_IsHard = isHard;
        //锁状态的时候才主动显示颜色
        LockNormalBg.SetActive(!isHard);
        LockHardBg.SetActive(isHard);
        //其他状态需要判断,默认要显示正常
        CommonNormalBg.SetActive(!isHard && !m_Choose);
        CommonHardBg.SetActive(isHard && !m_Choose);
    }

    public void SetRecommendType(BufferType type)
    {
        m_RecommendType = type;
    }

    /// <summary>
    /// Later rules override earlier ones: a guide always clears the choice, even for an active or
    /// just-bought booster. With a zero count only the guide rule applies, and it leaves the choice
    /// false.
    /// </summary>
    protected virtual void RefreshChoosing(bool isBuyBack)
    {
        //如果已经激活状态则设置为选中
        if (m_Count > 0 && GetPropsIsState()) m_Choose = true;
        //如果是购买回来则会选中
        if (m_Count > 0 && isBuyBack) m_Choose = true;
        //如果是引导则设置为不可激励道具
        if (IsInGuide()) m_Choose = false;
    }

    public void Refresh(bool isBuyBack = false)
    {
        // Unity's destroyed-object check makes calls on a destroyed slot do nothing.
        if (!gameObject) return;
        m_PropsData = TableManager.GetPropsByID(m_Id);
        if (m_PropsData != null)
        {
            // The icon arrives in a callback, possibly after the state below is set, so the image
            // is checked again before use.
            ResourceManager.LoadCommonAtlas((atlas) => 
            {
                var spriteName = atlas.GetSprite(m_PropsData.icon);

                if (CommonImage)
                {
                    CommonImage.sprite = spriteName;
                }
            });

            m_HaveNode.SetActive(true);
            m_UnlimitedNode.SetActive(false);
            m_BuffEndTime = 0;
            // Choice and buff time are reset on every refresh and rebuilt from current data, so a
            // toggle made through OnClick is not kept unless the stored flag or isBuyBack restores
            // it.
            m_Choose = false;//默认不选中
            if (GameUtils.IsPropsValid(m_Id))
            {
                m_LockNode.SetActive(false);
                m_CommonNode.SetActive(true);
                if (m_BuffId > 0)
                {
                    m_BuffEndTime = Singleton<PlayerBuffManager>.Instance.GetBuffEndTime(m_BuffId);
                }
                // A running timed buff forces the slot to chosen and hides the count, add, choose
                // and have nodes in favour of the countdown.
                if (m_BuffEndTime > Now)
                {
                    m_Choose = true;
                    m_UnlimitedNode.SetActive(true);
                    m_CountText.gameObject.SetActive(false);
                    m_AddNode.gameObject.SetActive(false);
                    m_ChooseNode.SetActive(false);
                    m_HaveNode.SetActive(false);
                    RefreshBuffEndTime();
                }
                else
                {
                    m_BuffEndTime = 0;
                    m_Prop = Singleton<CurrencyManager>.Instance.GetProps(m_Id);
                    m_Count = 0;
                    // Without an inventory record the count stays 0 and RefreshChoosing is
                    // skipped, so the slot shows the add node.
                    if (m_Prop != null)
                    {
                        m_Count = m_Prop.n;
                        RefreshChoosing(isBuyBack);
                        SetPropsUseState(m_Choose);
                    }
                    // Example: with 3 owned and not chosen, the text shows "3". With 0 owned the
                    // text is hidden and the add node is shown. When chosen, both are hidden.
                    m_CountText.gameObject.SetActive(!m_Choose && m_Count > 0);
                    SetCountText();
                    m_AddNode.SetActive(!m_Choose && m_Count == 0);
                    m_ChooseNode.SetActive(m_Choose);
                }
                NormalHighLightBg.SetActive(!m_IsHard && m_Choose);
                HardHighLightBg.SetActive(m_IsHard && m_Choose);
                CommonNormalBg.SetActive(!m_IsHard && !m_Choose);
                CommonHardBg.SetActive(m_IsHard && !m_Choose);
                RefreshRecommendNode();
            }
            else
            {
                m_LockNode.SetActive(true);
                m_CommonNode.SetActive(false);
            }
        }
    }

    void Update()
    {
        // Ticks the countdown each frame only while a timed buff end time is held. When the
        // countdown reaches zero, Refresh resets m_BuffEndTime to 0 unless the buff was extended,
        // which stops these calls.
        if (m_BuffId>0 && m_BuffEndTime>0)
        {
            RefreshBuffEndTime();
        }
    }

    /// <summary>
    /// Rechecks live data rather than cached fields. It returns true while a timed buff runs or
    /// when at least one prop is owned, whatever the current choice.
    /// </summary>
    public bool IsEnough()
    {
        int time = 0;
        if (m_BuffId > 0)
        {
            time = Singleton<PlayerBuffManager>.Instance.GetBuffEndTime(m_BuffId);
        }
        //当提升有效期是可用时
        if (time > Now)
            return true;

        StorageProps prop = Singleton<CurrencyManager>.Instance.GetProps(m_Id);
        int currCount = 0;
        if (prop!=null)
        {
            currCount = prop.n;
        }
        return currCount > 0;
    }

    private void RefreshRecommendNode()
    {
        // Highlighted only when this slot's type is the recommended one and the slot is not
        // chosen.
        bool isHighLight = (!m_Choose) && m_RecommendType == m_Type;
        if (GameUtils.IsPropsValid(m_Id))
        {
            if (isHighLight)
            {
                m_RecommendNode.SetActive(true);
                m_RecommendAnimator.SetInteger("state", isHighLight?0:1);
            }
            else
            {
                m_RecommendNode.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Example: 0 gives "+", 42 gives "42" and 150 gives "99+"; a negative count leaves the
    /// previous text.
    /// </summary>
    private void SetCountText()
    {
        if (m_Count == 0)
        {
            m_CountText.text = "+";
        }
        else if (m_Count <= 99 && m_Count > 0)
        {
            m_CountText.text = m_Count.ToString();
        }
        else if (m_Count > 99)
        {
            m_CountText.text = "99+";
        }
    }

    /// <summary>
    /// Refreshes whether or not the purchase succeeded; isBuyBack makes a slot that now holds props
    /// come back chosen.
    /// </summary>
    private void CloseFromStore(bool buySucess)
    {
        Refresh(true);
    }

    public virtual void OnClick()
    {
        if (GameUtils.IsPropsValid(m_Id))
        {
            // While a timed buff runs the slot cannot be toggled; only a tip is shown.
            if (m_UnlimitedNode.activeSelf)
            {
                TipText.Create(TipType.Up, JALDATIX.Localization.L(EnumTextKey.ui_unlimited_booster_tip), m_LockNode.transform.position);
                return;
            }

            // An empty but unlocked slot opens the buy window instead of toggling.
            if (m_Count == 0 && !m_LockNode.activeSelf) // 购买
            {
                var arg = new PropsStoreController.PropsStorePara
                {
                    m_prop = m_PropsData,
                    m_Amount = (int)m_PropsData.amount,
                    m_Price = (int)m_PropsData.price,
                    m_CallBack = CloseFromStore
                };
                Singleton<UIManager>.Instance.ShowSubPopWindow("store/Prefabs/Buy_buff", null, arg);
            }
            else//选择
            {
                // Toggles locally without rereading inventory; the next Refresh recomputes the
                // choice from stored state.
                m_Choose = !m_Choose;
                if(m_Choose)
                {
                    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ItemSelect, false, false, null, 0.0f, true);
                }
                m_CountText.gameObject.SetActive(!m_Choose);
                m_AddNode.SetActive(!m_Choose && m_Count == 0);
                m_ChooseNode.SetActive(m_Choose);
                SetPropsUseState(m_Choose);

                NormalHighLightBg.SetActive(!m_IsHard && m_Choose);
                HardHighLightBg.SetActive(m_IsHard && m_Choose);
                CommonNormalBg.SetActive(!m_IsHard && !m_Choose);
                CommonHardBg.SetActive(m_IsHard && !m_Choose);

                bool isHighLight = (!m_Choose) && m_RecommendType == m_Type;
                // The recommend node's visibility is left as is; only its animator state changes,
                // 0 for an unchosen recommended slot and 1 otherwise.
                m_RecommendAnimator.SetInteger("state", isHighLight ? 0 : 1);
            }
        }
        else
        {
            OnLockClick();
        }
    }

    public void OnLockClick()
    {
        if (m_PropsData != null)
        {
            Singleton<UIManager>.Instance.ShowSubPopWindow("Level/Prefabs/boost_lock",null, m_PropsData);
        }
    }

    /// <summary>
    /// The tip comes back through a callback and is kept so OnLongClickEnd can hide it; m_PropsData
    /// must already be set by Refresh.
    /// </summary>
    public void OnLongClick()
    {
        TipText.ShowAndHide(TipType.Up, JALDATIX.Localization.L(m_PropsData.tips), m_LockNode.transform.position, (TipText obj) =>
        {
            m_TipText = obj;
        });
    }

    public void OnLongClickEnd()
    {
        if (m_TipText != null) {
            m_TipText.Hide();
            m_TipText = null;
        }
    }

    public bool IsChoose()
    {
        return m_Choose;
    }

    /// <summary>
    /// Returns m_Id when a chosen booster comes from inventory, even if spending it fails, and -1
    /// when the slot is unchosen or covered by a timed buff. state is 2 for a timed buff and 1 for
    /// a prop spent (or, with cost false, merely owned). A state of 0 skips the write to the level
    /// props info.
    /// </summary>
    public int CheckUse(bool cost = true)
    {
        int propsID = -1;
        if (m_Choose)
        {
            int state = 0;

            // Uses >= so a buff ending exactly now still counts, while Refresh needs the end time
            // to be strictly later.
            if (m_BuffId > 0 && m_BuffEndTime >= Now)
            {
                state = 2;
                TableProps prop = TableManager.GetPropsByID(m_UnlimitedPropId);
                if (prop != null)
				{
					// Logs the unlimited prop with the seconds remaining; for example, an end of
					// 1000 and a now of 940 record 60.
					Singleton<LogMan>.Instance.ItemChangeRecord(prop.logName, -1, "use_item", m_UnlimitedPropId.ToString(), m_BuffEndTime - Now, "");
				}
			}
            else
            {
                propsID = m_Id;
                if (cost)
                {
                    if (Singleton<CurrencyManager>.Instance.DecProps(m_Id, 1, "use_item", "-1") != null)
                    {
                        state = 1;
                    }
                }
                else
                {
                    if (Singleton<CurrencyManager>.Instance.GetPropsCount(m_Id) > 0)
                    {
                        state = 1;
                    }
                }
            }
            
            if (state!=0)
            {
                var info = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo();
                switch (m_Type)
                {
                    case BufferType.SupperCook:
                        info.SuperCookerState = state;
                        break;
                    case BufferType.DoubleCoins:
                        info.DoubleCoinsState = state;
                        break;
                    case BufferType.InstanceCook:
                        // InstanceCook and FastFeet also pass the prop's table value; the other
                        // types pass the state only.
                        info.InstanceValue = m_PropsData.value;
                        info.InstanceState = state;
                        break;
                    case BufferType.FastFeet:
                        info.FastFeetValue = m_PropsData.value;
                        info.FastFeetState = state;
                        break;
                }
            }
        }
        else
        {
            if (m_Prop != null)
            {
                SetPropsUseState(false);
            }
        }

        return propsID;
    }

    public void SetInGuide(bool isInGuide)
    {
        m_InGuide = isInGuide;
    }

    void SetPropsUseState(bool isUse)
    {
    }

    /// <summary>
    /// Reads a global flag keyed by the prop's table name, where 1 means active; this requires
    /// m_PropsData, which Refresh sets.
    /// </summary>
    protected bool GetPropsIsState()
    {
        return LocalStorage.GetGlobalInt(m_PropsData.name, 0) == 1 ? true : false;
    }

    private bool IsInGuide()
    {
        return m_InGuide;
    }

    private void RefreshBuffEndTime()
    {
        if (m_BuffId > 0)
        {
            // Clamped at 0 so an expired buff shows zero and triggers a full Refresh.
            int secondToEnd = Mathf.Max(0, m_BuffEndTime - Now);
            m_UnlimitedText.text = Utils.GetTimeString2(secondToEnd);
            if (secondToEnd == 0)
            {
                Refresh();
            }
        }
    }
}
