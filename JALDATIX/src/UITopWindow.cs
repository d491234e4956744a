/// <summary>
/// A window on the level or top layer (HUD bars, coin pop-ups, the story panel).
/// </summary>
public class UITopWindow : UIBase
{
    private object m_OpenArg;

    protected override UIType GetUITpye()
    {
        return UIType.TopWindow;
    }

    public override void Open(object arg = null)
    {
        m_OpenArg = arg;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public override void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        OnShow();
        OnOpened(m_OpenArg);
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
        OnClosed();
        Release();
    }
}
