/// <summary>
/// A floating tip on the tip layer, opened by UIManager.OpenTipWindow.
/// </summary>
public class UITipsBase : UIBase
{
    private bool m_IsClosed;

    protected override UIType GetUITpye()
    {
        return UIType.TipWindow;
    }

    public override void Open(object arg = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        OnOpened(arg);
    }

    public override void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        OnShow();
    }

    public override void Hide()
    {
        OnHide();
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    public override void Close()
    {
        // A second close (say, two taps in one frame) finds the tip already on its way out.
        if (m_IsClosed)
        {
            return;
        }
        m_IsClosed = true;
        OnClosed();
        Singleton<UIManager>.Instance.CloseTipWindow(this);
        Release();
    }
}
