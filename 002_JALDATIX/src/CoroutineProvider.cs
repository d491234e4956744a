// A hidden persistent behaviour that runs coroutines for code that is not a behaviour itself.
public class CoroutineProvider : SingletonPersistent<CoroutineProvider>
{
}
