// The loading helper LoginController names through its alias Loading; the game calls nothing on it.
namespace JALDATIX.Framework
{
    public class LoadingManager
    {
    }
}
