/// <summary>
/// Resize event whose Data method returns the event object itself.
/// </summary>
public class ScreenResizeEvent : Subject<ScreenResizeEvent>
{
    public ScreenResizeEvent Data()
    {
        return this;
    }
}
