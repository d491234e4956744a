/**
 * 提示弹板
 */

using UnityEngine;
using UnityEngine.UI;

public class PromotionController : UIPopWindow
{
    public Image m_Pic;

    private TablePromotion m_PromotionData;

    /// <summary>
    /// The promotion row passed as arg is kept for OnClick; the picture comes from
    /// PromotionManager's next picture.
    /// </summary>
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        if (arg != null)
        {
            m_PromotionData = (TablePromotion)arg;
        }

        m_Pic.sprite = Singleton<PromotionManager>.Instance.m_NextPic;
    }

    /// <summary>
    /// Records the promotion's app name as current only when data was passed in, then closes.
    /// </summary>
    public void OnClick()
    {
        if (m_PromotionData != null)
        {
            Singleton<PromotionManager>.Instance.SetCurrentPromotion(m_PromotionData.appName);
        }

        Close();
    }

    /// <summary>
    /// When hidden, raises PromotionEvent on the main thread and clears the manager's opened flag.
    /// </summary>
    public override void OnHideBack()
    {
        base.OnHideBack();
        EventManager.Instance.Trigger<PromotionEvent>().Data().TriggerInMainThread();
        Singleton<PromotionManager>.Instance.SetOpened(false);
    }

    protected override void OnBtnClose()
    {
        base.OnBtnClose();
    }
}
