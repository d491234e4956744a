/// <summary>
/// Lazily created plain-class singleton: Instance builds T on first access, and after Release the
/// next access builds a fresh one.
/// </summary>
public class Singleton<T> where T : new()
{
    protected static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }

    public static void Release()
    {
        instance = default(T);
    }
}
