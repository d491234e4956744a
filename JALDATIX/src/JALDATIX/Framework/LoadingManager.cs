namespace JALDATIX.Framework
{
    /// <summary>
    /// The loading helper LoginController names through its alias Loading; the game calls nothing
    /// on it.
    /// </summary>
    public class LoadingManager
    {
    }
}
