/// <summary>
/// A hidden persistent behaviour that runs coroutines for code that is not a behaviour itself.
/// </summary>
public class CoroutineProvider : SingletonPersistent<CoroutineProvider>
{
}
