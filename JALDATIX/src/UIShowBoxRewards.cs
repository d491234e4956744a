/*
 * Reward popup for an opened chest. After the window shows, the chest drops in and the button
 * offers to open it. Each open animation ends in ShowAppear, which clones FlyItem for the current
 * reward. ShowBoxAppearEnd then parks that clone in its scroll slot and either reopens the chest
 * for the next reward or finishes. Three slots show at once, so the reveals page the list as they
 * go. A second press claims: with coins or diamonds, the currency panel plays, effects run on
 * timers, balances merge and the window closes; otherwise it closes at once.
 */
using System;
using System.Collections.Generic;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

public class UIShowBoxRewards : UIPopWindow
{
    /// <summary>
    /// 宝箱类型
    /// </summary>
    public enum UIShowBoxType
    {
        /// <summary>
        /// 免费宝箱
        /// </summary>
        FreeBox,
        /// <summary>
        /// 金币宝箱
        /// </summary>
        CoinBox
    }

    private List<Props> m_PropsList = new List<Props>();
    /// <summary>
    /// One flag per reward, in the order of m_PropsList, set once ShowAppear has revealed that
    /// index.
    /// </summary>
    private List<bool> m_HaveShowAnimation = new List<bool>();
    /// <summary>
    /// Number of reward slots visible at once, each 235 units wide as OnGetItemSize returns.
    /// </summary>
    private readonly int MAX_SHOW_COUNT = 3;

    // 宝箱弹出的参数
    public class UIShowBoxRewardsArgs
    {
        // 宝箱类型
        public UIShowBoxType type = UIShowBoxType.FreeBox;
        // 奖励列表
        public List<Props> props = null;
    }

    public LoopScrollViewExtern.LoopScrollView ScrollView;
    public GameObject LeftArrow;
    public GameObject RightArrow;

    public GameObject LeftMask;
    public GameObject RightMask;

    [Header("Fly start node")]
    public GameObject StartNode;

    [Header("Fly item")]
    public UIShowBoxRewardsItem FlyItem;

    [Header("Box animator")]
    public UIShowBoxAnimator FreeBoxAnimator;
    public UIShowBoxAnimator CoinBoxAnimator;

    [Header("Claim Btn animator")]
    public UIShowBoxBtnAnimator BtnAnimator;

    [Header("Currency animator")]
    public UIShowBoxCurrencyAnimator CurrencyAnimation;

    [Header("Effect Fly node")]
    public GameObject CoinEffecct;
    public GameObject DiamondEffect;
    public GameObject EffectStartNode;
    public GameObject EffectCoinEnd;
    public GameObject EffectDiamondEnd;

    private UIShowBoxRewardsArgs m_UIShowBoxRewardsArgs;
    private float m_ScrollWidth = -1;
    private float m_ContentWidth = -1F;
    /// <summary>
    /// Scroll target for the arrow buttons, kept apart from the reveal index.
    /// </summary>
    private int m_FocusIndex = 0;
    /// <summary>
    /// Index of the reward being revealed; it only moves forward.
    /// </summary>
    private int m_CurrentShowIndex = 0;
    /// <summary>
    /// Rewards revealed since the last reveal-driven scroll; reaching MAX_SHOW_COUNT triggers a
    /// page scroll.
    /// </summary>
    private int m_AlreadyShowCount = 0;
    /// <summary>
    /// Set once every reward is revealed. It gates both the arrow updates and the claim stage of
    /// OnClaim.
    /// </summary>
    private bool m_ShowArrow;
    //箱子是否打开了
    private bool m_IsOpened = false;
    //是否领取了
    private bool m_IsClaimed = false;
    //箱子是否弹出完成
    private bool m_BoxAppear = false;
    //当前打开的箱子类型
    private UIShowBoxType m_BoxType = UIShowBoxType.FreeBox;

    private UIShowBoxAnimator m_BoxAnimator = null;
    private UIShowBoxRewardsItem m_FlyingItem;

    protected override UIBase.UIType GetUITpye()
    {
        // Uses the message box UI type, as UIMsgBox does.
        return UIType.MsgBox;
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // Without an argument, the box type stays FreeBox and the reward list stays empty.
        if (arg != null)
        {
            m_UIShowBoxRewardsArgs = arg as UIShowBoxRewardsArgs;
            m_BoxType = m_UIShowBoxRewardsArgs.type;

            m_PropsList = m_UIShowBoxRewardsArgs.props;
        }
        
        foreach (Props p in m_PropsList)
        {
            m_HaveShowAnimation.Add(false);
        }

        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);
        LeftMask.SetActive(false);
        RightMask.SetActive(false);

        if (m_BoxType == UIShowBoxType.FreeBox)
        {
            m_BoxAnimator = FreeBoxAnimator;
        }
        else
        {
            m_BoxAnimator = CoinBoxAnimator;
        }

        FreeBoxAnimator.gameObject.SetActive(m_BoxType == UIShowBoxType.FreeBox);
        CoinBoxAnimator.gameObject.SetActive(m_BoxType == UIShowBoxType.CoinBox);

        this.ScrollView.Init(m_PropsList.Count, this.OnGetItemByIndex, this.OnGetItemSize);

        // Fewer than three rewards are centred by shifting the content right by half the empty
        // slots. One reward gives (3-1)/2 = 1 slot, or 235 units; two rewards give 0.5 slot, or
        // 117.5 units.
        if (m_PropsList.Count<MAX_SHOW_COUNT)
        {
            SetScrollViewOffset((MAX_SHOW_COUNT - m_PropsList.Count)/2F);
        }

        bool showArrow=m_PropsList.Count > MAX_SHOW_COUNT;
        ScrollView.enabled=showArrow;
    }

    protected override void OnBtnClose()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Close();
    }

    #region ScrollView 相关方法
    private LoopScrollViewExtern.LoopScrollItem OnGetItemByIndex(LoopScrollViewExtern.LoopScrollView listView, int index)
    {
        if (index < 0)
        {
            return null;
        }

        // Takes an item by this name from the scroll view and passes it the reward and whether
        // ShowAppear has already revealed it.
        LoopScrollViewExtern.LoopScrollItem item = listView.GetItem("common_open_items");
        UIShowBoxRewardsItem showItem = item as UIShowBoxRewardsItem;
        showItem.Init(m_PropsList[index], this, m_HaveShowAnimation[index]);

        return item;
    }

    private Vector2 OnGetItemSize(int index)
    {
        return new Vector2(235, 194);
    }

    private void SetScrollViewOffset(float offsetValue)
    {
        Vector3 offset = ScrollView.content.localPosition;
        offset.x += offsetValue * 235;
        ScrollView.content.localPosition = offset;
    }
    #endregion

    #region 动画进度控制相关方法
    /// <summary>
    /// 弹出奖励物体动画
    /// </summary>
    public void ShowAppear()
    {
        int appearIndex = this.m_CurrentShowIndex;
        m_FlyingItem = Instantiate(FlyItem);

        if (m_FlyingItem != null)
        {
            m_FlyingItem.transform.SetParent(StartNode.transform, false);
            m_FlyingItem.gameObject.SetActive(true);
            m_FlyingItem.transform.Reset();

            // Anchors and pivot are pinned to the bottom-left corner relative to StartNode.
            RectTransform rectTransform = m_FlyingItem.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(0, 0);
            rectTransform.pivot = new Vector2(0, 0);

            m_FlyingItem.Init(this.m_PropsList[appearIndex], this, false);
            m_FlyingItem.ShowAppear();

            // Marked as revealed, so a scroll item built later for this index gets the flag set.
            this.m_HaveShowAnimation[appearIndex] = true;
        }
    }

    /// <summary>
    /// 展示出物体
    /// </summary>
    private void ShowNormal()
    {
        LoopScrollViewExtern.LoopScrollItem item = ScrollView.GetItemByIndex(this.m_CurrentShowIndex);
        if (item != null)
        {
            UIShowBoxRewardsItem showItem = item as UIShowBoxRewardsItem;
            showItem.ShowNormal();
        }
    }

    /// <summary>
    /// 获取复制品飞行最终的位置
    /// </summary>
    /// <returns>最终的位置数据</returns>
    private Vector3 GetFlyEndPos()
    {
        // World position of the reward's slot, so the clone can fly there from StartNode across
        // different parents.
        return ScrollView.GetItemByIndex(m_CurrentShowIndex).transform.position;
    }

    /// <summary>
    /// 复制品飞行
    /// </summary>
    public void ShowBeginMove()
    {
        m_FlyingItem.StartFly(StartNode.transform.position, GetFlyEndPos());
    }

    /// <summary>
    /// 复制品飞行结束
    /// </summary>
    public void ShowBoxAppearEnd()
    {
        LoopScrollViewExtern.LoopScrollItem item = ScrollView.GetItemByIndex(m_CurrentShowIndex);
        // The clone moves into the slot's SubTransfrom and is reset, becoming the icon shown
        // there.
        m_FlyingItem.transform.SetParent((item as UIShowBoxRewardsItem).SubTransfrom, false);
        m_FlyingItem.transform.Reset();

        this.m_AlreadyShowCount++;
        // Once three rewards are revealed in view and more remain, the list scrolls before the
        // next reveal. With at least two left after this one, this item becomes the leftmost slot
        // and the count restarts at 1. With exactly one left, the previous item goes leftmost and
        // the count restarts at 2. Example with 5 rewards: after 0, 1 and 2 it scrolls to item 2,
        // then reveals 3 and 4 with no further scroll. With 4 rewards it scrolls to item 1 and
        // reveals 3.
        if (m_AlreadyShowCount == MAX_SHOW_COUNT && m_CurrentShowIndex < m_PropsList.Count - 1)
        {
            if (m_CurrentShowIndex + 2 <= m_PropsList.Count - 1)
            {
                m_AlreadyShowCount = 1;
                ScrollView.ScrollToItem(this.m_CurrentShowIndex, LoopScrollViewExtern.ScrollToEnum.Top, 0.2f, delegate
                {
                    this.m_CurrentShowIndex++;
                    // The index is at least 1 here, so the reopen trigger plays.
                    this.m_BoxAnimator.Open(this.m_CurrentShowIndex > 0);
                });
            }
            else if (m_CurrentShowIndex + 1 <= m_PropsList.Count - 1)
            {
                m_AlreadyShowCount = 2;
                ScrollView.ScrollToItem(this.m_CurrentShowIndex - 1, LoopScrollViewExtern.ScrollToEnum.Top, 0.2f, delegate
                {
                    this.m_CurrentShowIndex++;
                    this.m_BoxAnimator.Open(this.m_CurrentShowIndex > 0);
                });
            }
            else
            {
                // The last reward is revealed: arrows become live, the chest plays its end trigger
                // and the button returns as claim.
                m_ShowArrow = true;
                RefreshArrow();
                this.m_BoxAnimator.OnShowEnd();
                BtnAnimator.Show(false);
            }
        }
        else
        {
            if (m_CurrentShowIndex < m_PropsList.Count - 1)
            {
                this.m_CurrentShowIndex++;
                this.m_BoxAnimator.Open(this.m_CurrentShowIndex > 0);
            }
            else
            {
                m_ShowArrow = true;
                RefreshArrow();
                this.m_BoxAnimator.OnShowEnd();
                BtnAnimator.Show(false);
            }
        }
    }

    /// <summary>
    /// 领取按钮
    /// </summary>
    public void OnClaim()
    {
        // First stage: opens the chest only once, and only after it has landed (OnBoxAppearEnd).
        // Presses before landing or during reveals do nothing.
        if (!m_IsOpened&&m_BoxAppear)
        {
            m_IsOpened = true;
            m_BoxAnimator.Open(m_CurrentShowIndex > 0);
            BtnAnimator.Hide();
        }

        // Second stage: allowed once all rewards are revealed. ShowAddCoinAndDiamondEffect treats
        // ID 1 as diamond and ID 2 as coin.
        if (!m_IsClaimed&&m_ShowArrow)
        {
            m_IsClaimed = true;
            if (m_PropsList.Find((obj) => { return obj.id == 1 || obj.id == 2; }) != null)
            {
                //货币动画
                CurrencyAnimation.Show();
            }
            else
            {
                //关闭
                Close();
            }
            BtnAnimator.Hide();
        }
    }

    /// <summary>
    /// 货币出现CB
    /// </summary>
    public void OnCurrencyShowEnd()
    {
        ShowAddCoinAndDiamondEffect();
    }

    /// <summary>
    /// 飞添加的货币
    /// </summary>
    private void ShowAddCoinAndDiamondEffect()
    {
        bool hasCoin = false;
        bool hasDiamond = false;

        foreach (Props p in m_PropsList)
        {
            if (p.id == 2)
            {
                hasCoin = true;
            }
            else if (p.id == 1)
            {
                hasDiamond = true;
            }
        }

        Vector3 startPos = EffectStartNode.transform.position;

        // Only one effect finishes the sequence: the coin effect when present, otherwise the
        // diamond effect. Example: with both, coin gets true and diamond false; with diamonds
        // only, diamond gets true.
        bool useDiamondCB = false;
        if (hasCoin)
        {
            //播放声音
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_CoinsBegin);
            useDiamondCB = true;
            StartEffectMove(startPos, EffectCoinEnd.transform.position, CoinEffecct, useDiamondCB);
        }

        if (hasDiamond)
        {
            StartEffectMove(startPos, EffectDiamondEnd.transform.position, DiamondEffect, !useDiamondCB);
        }
    }

    /// <summary>
    /// 开始进行飞特效
    /// </summary>
    /// <param name="start">开始的位置</param>
    /// <param name="end">结束的位置</param>
    /// <param name="callMoveEnd">是否要调用结束</param>
    private void StartEffectMove(Vector3 start, Vector3 end, GameObject effectNode, bool callMoveEnd)
    {
        effectNode.SetActive(true);
        // The node is placed at start, then set straight to end after 0.6 s. The effect with
        // callMoveEnd schedules EffectMoveEnd 0.4 s after that.
        effectNode.transform.position = start;

        Timer.Start(0.6f, delegate {
            effectNode.transform.position = end;
            if(callMoveEnd)
            {
                Timer.Start(0.4f, EffectMoveEnd);
            }
        });
    }

    /// <summary>
    /// 特效移动结束
    /// </summary>
    private void EffectMoveEnd()
    {
        // Calls the diamond and coin merges once the effect lands, then waits 1.7 s before hiding
        // the panel and closing. That is 0.6 + 0.4 + 1.7 = 2.7 s after the currency panel finishes
        // showing.
        Singleton<DiamondManager>.Instance.MergeDiamond();
        Singleton<CoinManager>.Instance.MergeCoin();

        Timer.Start(1.7f, OnCurrencyChangeEnd);
    }

    /// <summary>
    /// 货币飞行结束
    /// </summary>
    public void OnCurrencyChangeEnd()
    {
        CurrencyAnimation.Hide();
        //关闭
        Close();
    }
    #endregion

    #region 动画CallBack
    /// <summary>
    /// Show结束,调用此接口,意味着弹出窗口动画结束
    /// </summary>
    public override void OnShowOver()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ChestFall);
        m_BoxAnimator.Appear();

        // Edge masks appear only when there are more rewards than slots.
        bool showMask = m_PropsList.Count > MAX_SHOW_COUNT;
        LeftMask.SetActive(showMask);
        RightMask.SetActive(showMask);
    }

    /// <summary>
    /// 宝箱弹出结束
    /// </summary>
    public void OnBoxAppearEnd()
    {
        // The button offers open, and m_BoxAppear lets the first stage of OnClaim run.
        BtnAnimator.Show(true);

        m_BoxAppear = true;
    }
    #endregion

    #region 点击事件
    public void OnArrow(int index)
    {
        // Index 0 is the left arrow, and any other value moves right. Focus is clamped to valid
        // items, so left at 0 stays at 0.
        if (index == 0)
        {
            m_FocusIndex--;
        }
        else
        {
            m_FocusIndex++;
        }

        m_FocusIndex = Mathf.Clamp(m_FocusIndex, 0, m_PropsList.Count - 1);
        ScrollView.ScrollToItem(m_FocusIndex, LoopScrollViewExtern.ScrollToEnum.Top, 0.2f);
    }

    public void OnScroll()
    {
        // Arrows update only after the scroll view is initialized and all rewards are revealed.
        // Widths are cached on first use here; until then both stay -1.
        if (ScrollView.IsInit()&&m_ShowArrow)
        {
            if (m_ScrollWidth < 0)
            {
                m_ScrollWidth = ScrollView.GetComponent<RectTransform>().rect.width;
            }

            if (m_ContentWidth < 0)
            {
                m_ContentWidth = ScrollView.content.GetComponent<RectTransform>().rect.width;
            }

            RefreshArrow();
        }
    }

    private void RefreshArrow()
    {
        bool arrow=(m_PropsList.Count > MAX_SHOW_COUNT);
        // The left arrow shows while the content sits left of its start (x < 0), and the right
        // arrow until x reaches -(content - view). Example: with content 1175 and view 705, the
        // right arrow shows while x > -470.
        LeftArrow.SetActive(arrow && ScrollView.content.localPosition.x < 0);
        RightArrow.SetActive(arrow && ScrollView.content.localPosition.x > -m_ContentWidth + m_ScrollWidth);

        // Each mask follows the opposite arrow: the left mask tracks the right arrow and the right
        // mask the left arrow.
        LeftMask.SetActive(RightArrow.activeSelf);
        RightMask.SetActive(LeftArrow.activeSelf);
    }
    #endregion

    /// <summary>
    /// 隐藏回调
    /// </summary>
    public override void OnHideBack()
    {
        // Releases the window before calling the inherited m_CallBack.
        Release();
        if (m_CallBack != null) m_CallBack();
    }
}
