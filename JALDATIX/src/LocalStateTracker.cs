/*
 * Stores the current local game mode, Undefined until set; Init does nothing.
 */
using JALDATIX.Framework;

public class LocalStateTracker : Singleton<LocalStateTracker>
{
    public LocalMode GameLocalMode { get; set; }

    public enum LocalMode
    {
        Undefined = 0,
        AppLoader,
        Lobby,
        Slots,
        CityView,
    }

    public void Init()
    { 

    }
}
