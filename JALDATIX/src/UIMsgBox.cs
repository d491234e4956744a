/*
 * Message box popup. OnOpened fills the title, content and first button label from a UIMsgBoxArg,
 * and OnBtnClick reports the pressed button index through OnCloseEvent. With autoClose, the first
 * click closes the box: through the Animator's hide trigger if there is one, otherwise by calling
 * OnHideBack at once. OnHideBack then fires OnCloseEvent with the stored index, removes every
 * handler and releases the window. Without autoClose, each click fires OnCloseEvent and the box
 * stays open.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class UIMsgBox : UIPopWindow
{
    /// <summary>
    /// 窗口参数
    /// </summary>
    /// <returns></returns>
    public class UIMsgBoxArg
    {
        public string content = "";
        public string title = null;
        /// <summary>
        /// Labels separated by '|'; only the first segment is used, on the first button.
        /// </summary>
        public string btnText = null;

        /// <summary>
        /// 是否自动关闭
        /// </summary>
        public bool autoClose = true;
    }

    /// <summary>
    /// 协议
    /// </summary>
    /// <param name="arg"></param>
    public delegate void CloseEvent(object arg = null);
    public event CloseEvent OnCloseEvent;

    // The clicked button index as OnCloseEvent passes it: the first button confirms.
    public enum ButtonType
    {
        OK      = 0,
        Cancel  = 1,
    }

    protected UIMsgBoxArg m_arg; // MsgArg
    /// <summary>
    /// When set, ClearAllWindows keeps this box (ShowMsgBox with destroyOnLoad false); a button
    /// click still frees it.
    /// </summary>
    protected bool m_DontAutoDestroy;// 自动隐藏不释放
    public bool DontAutoDestroy { get { return m_DontAutoDestroy; } set { m_DontAutoDestroy = value; } }
    /// <summary>
    /// 标题
    /// </summary>
    public Text txtTitle;
    /// <summary>
    /// 内容
    /// </summary>
    public Text txtContent;

    /// <summary>
    /// 按钮链表
    /// </summary>
    public UnityEngine.UI.Button[] buttons;

    /// <summary>
    /// 点击的按钮index
    /// </summary>
    protected int m_BtnIndex;
    protected bool m_IsClosed;

    protected override UIBase.UIType GetUITpye()
    {
        return UIBase.UIType.MsgBox;
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        m_IsClosed = false;

        // The argument must be a UIMsgBoxArg or a subclass; its fields are read below without a
        // null check.
        this.m_arg = arg as UIMsgBoxArg;

        txtContent.text = m_arg.content;

        if (txtTitle != null)
        {
            if (string.IsNullOrEmpty(m_arg.title))
            {
                // The default title is written back into the argument object, so a reused argument
                // keeps it.
                m_arg.title = Localization.L(EnumTextKey.ui_common_title_notice);
            }
            txtTitle.text = m_arg.title;
        }

        if (!string.IsNullOrEmpty(m_arg.btnText) && buttons.Length > 0)
        {
            // Example: "Yes|No" sets the first button to "Yes"; "No" is not used here.
            string[] _btns = m_arg.btnText.Split('|');
            UIUtils.SetButtonText(buttons[0], _btns[0]);
        }
    }

    /// <summary>
    /// 响应按钮事件
    /// </summary>
    public void OnBtnClick(int btnIndex)
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        this.m_BtnIndex = btnIndex;

        if (m_arg.autoClose)
        {
            // Ignores further clicks once closing has begun, so the close sequence runs only once.
            if (m_IsClosed)
                return;
            m_IsClosed = true;
            if (m_Animator != null)
            {
                Singleton<UIManager>.Instance.OnPopWindowBeginClose(this);
                // Clears any pending open trigger so it cannot fire after hide.
                m_Animator.ResetTrigger("open");
                m_Animator.SetTrigger("hide");
            }
            else
            {
                Singleton<UIManager>.Instance.OnPopWindowBeginClose(this);
                // With no animator, the close callback runs at once.
                OnHideBack();
            }
            base.OnClosed();
        }
        else
        {
            if (OnCloseEvent != null)
            {
                // Handlers stay subscribed here, so later clicks fire them again.
                OnCloseEvent(btnIndex);
            }
        }
    }

    public override void OnHideBack()
    {
        // 隐藏回调
        if (OnCloseEvent != null)
        {
            OnCloseEvent(this.m_BtnIndex);
        }
        // Handlers are dropped so that a released box cannot call them again.
        OnCloseEvent = null;

        Release();
    }
}
