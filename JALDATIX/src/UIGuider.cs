/*
 * Tutorial guide controller. It lazily creates the mask, arrow, dialog and skip widgets under the
 * guide layer, points them at a screen position or a RectTransform, and routes taps back to the
 * step callbacks. StartGuide records the running guide and hides the widgets, and GuideWithDialog
 * drives one table step. OnTap fires the pending callbacks, and StopGuide or a GuideSkipEvent ends
 * the guide. Both pending callbacks are one-shot, because each is cleared before it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGuider : SingletonOnce<UIGuider>, IEventHandler<GuideSkipEvent>
{
    public GuideMask m_MaskPrefab;

    public GuideArrowController m_ArrowPrefab;

    public GuideDialogController m_DialogPrefab;

    public GuideSkip m_SkipPrefab;

    private bool isRunning = false;

    /// <summary>
    /// Each widget property instantiates its prefab on first access, parents it to the guide layer
    /// without keeping its world position, and leaves it inactive. Simply reading the property is
    /// enough to create the widget.
    /// </summary>
    public GuideMask GMask
    {
        get
        {
            if (m_Mask == null)
            {
                m_Mask = Instantiate<GuideMask>(m_MaskPrefab);
                m_Mask.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Mask.gameObject.SetActive(false);
            }
            return m_Mask;
        }
    }
    private GuideMask m_Mask;

    public GuideArrowController GuideArrow
    {
        get
        {
            if (m_Arrow == null)
            {
                m_Arrow = Instantiate<GuideArrowController>(m_ArrowPrefab);
                m_Arrow.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Arrow.gameObject.SetActive(false);
            }
            return m_Arrow;
        }
    }
    private GuideArrowController m_Arrow;

    public GuideDialogController GuideDialog
    {
        get
        {
            if (m_Dialog == null)
            {
                m_Dialog = Instantiate<GuideDialogController>(m_DialogPrefab);
                m_Dialog.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Dialog.gameObject.SetActive(false);
            }
            return m_Dialog;
        }
    }
    private GuideDialogController m_Dialog;

    public GuideSkip GSkip
    {
        get
        {
            if (m_Skip == null)
            {
                m_Skip = Instantiate<GuideSkip>(m_SkipPrefab);
                m_Skip.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Skip.gameObject.SetActive(false);
            }
            return m_Skip;
        }
    }
    private GuideSkip m_Skip;

    public bool IsRunning
    {
        get { return isRunning; }
    }

    void Start()
    {
        // Subscribed here and removed in OnDestroy, so skip events reach OnNotify only while this
        // object lives.
        EventManager.Instance.Subscribe<GuideSkipEvent>(this);
    }

    protected override void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        base.OnDestroy();
    }

    private UIGuideStep guideId = UIGuideStep.Invalid;

    /// <summary>
    /// Handles a tap only while the mask object is active. onTouchAny is captured first and fires
    /// only if it is still the same handler afterwards. A mask callback that installs a new any-tap
    /// handler therefore keeps it for the next tap instead of firing it now.
    /// </summary>
    public void OnTap(TapGesture g)
    {
        if (GMask == null || GMask.gameObject.activeSelf == false)
            return;
        var anyTmp = onTouchAny;
        if (onTouchMask != null && GMask.IsTouchMask(g.Position))
        {
            var tmp = onTouchMask;
            // Cleared before invoking, so the callback can install the next step's handler without
            // that handler being wiped.
            onTouchMask = null;
            tmp.Invoke();
        }
        if (anyTmp != null && onTouchAny == anyTmp)
        {
            onTouchAny = null;
            anyTmp.Invoke();
        }
    }

    /// <summary>
    /// 引导点击的位置，不用动ui只有提示作用
    /// </summary>
    public virtual void GuidePoint(Vector2 center, int radius, bool hasArrow)
    {
        //GuideMask
        if (GMask != null)
        {
            GMask.ChangeTarget(center, radius, false);
        }
        // When no arrow is requested, the arrow is hidden so a previous step's arrow doesn't stay
        // on screen.
        if (hasArrow && GuideArrow != null)
        {
            Vector3 pos = new Vector3(center.x, center.y, 0);
            GuideArrow.GuideTo(pos, radius);
        }
        else
        {
            if (GuideArrow != null)
            {
                GuideArrow.Hide();
            }
        }
    }

    private Action onTouchMask;
    private Action onTouchAny;
    /// <summary>
    /// 引导点击这个目标
    /// </summary>
    /// <param name="target"></param>
    public virtual void GuidePoint(RectTransform target, bool hasArrow, Action onTouchMask)
    {
        // Replaces any pending mask callback. With null, tapping the target only triggers whatever
        // any-tap handler is set.
        this.onTouchMask = onTouchMask;
        if (GMask != null)
        {
            GMask.ChangeTarget(target);
            if (hasArrow && GuideArrow != null)
            {
                // The arrow follows the mask's computed centre and radius for the new target, not
                // the RectTransform itself.
                Vector2 center = GMask.WorldCenter;
                Vector3 pos = new Vector3(center.x, center.y, 0);
                GuideArrow.GuideTo(pos, GMask.TargetRadius);
            }
            else
            {
                if (GuideArrow != null)
                {
                    GuideArrow.Hide();
                }
            }
        }
    }

    public void GuideWithDialog(int guideId, int stepIdx, RectTransform target, bool hasArrow, Action callback)
    {
        // When there is no dialog, or the requested step doesn't exist, the callback runs at once
        // so the caller's flow continues.
        if (GuideDialog == null)
        {

            if (callback != null)
                callback();
            return;
        }
        // The steps are all rows with this guideId, in table order, and stepIdx indexes that
        // filtered list, so stepIdx 2 needs at least three matching rows.
        List<TableGuideStep> guides = TableManager.GetGuideStepList().FindAll(item => item.guideId == guideId);
        if (guides == null || guides.Count <= stepIdx)
        {
            if (callback != null)
                callback();
            return;
        }
        //显示对话框
        GuideDialog.ShowDialog(guides[stepIdx].dialogText, guides[stepIdx].dialogPos);
        if (target != null)
        {
            // Trigger type 1 means any tap advances the step: the callback goes to onTouchAny and
            // the mask gets none. Any other type advances only on a tap inside the target.
            if (guides[stepIdx].triggerType == 1)
            {
                //任意点击
                onTouchAny = callback;
                //显示引导
                GuidePoint(target, hasArrow, null);
            }
            else
            {
                //显示引导
                GuidePoint(target, hasArrow, callback);
            }
        }
        else
        {
            // With no target, the mask is set to a zero point and radius, and any tap advances the
            // step.
            onTouchAny = callback;
            //显示引导
            if (GMask != null)
            {
                GMask.ChangeTarget(Vector2.zero, 0);
                if (GuideArrow != null)
                    GuideArrow.Hide();
            }
        }
    }

    public void OnNotify(GuideSkipEvent msg)
    {
        // The guide is recorded as finished only when one was running, but the widgets are stopped
        // either way.
        if (isRunning && guideId != UIGuideStep.Invalid)
            GuideUtils.FinishGuide(guideId);
        StopGuide();
    }
    public void StartGuide(UIGuideStep guideId)
    {
        this.guideId = guideId;
        isRunning = true;
        // Reading these properties creates the widgets when needed, and they stay hidden until a
        // step shows them. The skip button appears only when the guide row has canSkip 1.
        GMask.Hide();
        GuideDialog.Hide();
        GuideArrow.Hide();
        var guideData = TableManager.GetGuideByID((int)guideId);
        if (guideData.canSkip == 1)
        {
            GSkip.Show();
        }
    }

    public void StopGuide()
    {
        isRunning = false;
        guideId = UIGuideStep.Invalid;
        // Uses the backing fields instead of the properties, so stopping never instantiates a
        // widget.
        if (m_Mask != null)
            m_Mask.Hide();
        if (m_Arrow != null)
            m_Arrow.Hide();
        if (m_Dialog != null)
            m_Dialog.Hide();
        if (m_Skip != null)
            m_Skip.Hide();
    }

    public bool IsGuide(UIGuideStep guideId)
    {
        return this.guideId == guideId;
    }

    /// <summary>
    /// 创建引导器
    /// </summary>
    /// <param name="onFinished"></param>
    public static void CreateGuide(Action onFinished = null)
    {
        // onFinished runs after the load attempt even if nothing was loaded.
        ResourceManager.LoadUI("Story/Prefabs/UIGuider", (obj) =>
        {
            if (obj != null)
            {
                obj.transform.SetParent(UIRoot.Instance.m_Guide, false);
            }
            if (onFinished != null)
                onFinished();
        });
    }
}
