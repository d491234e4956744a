using System.Collections.Generic;

/// <summary>
/// One pool of reusable objects of type T, the kind ObjectPool.Get<T>() hands out: AllocTyped takes
/// a free object (or makes one), Free puts it back. Objects come back as they were left, so the
/// user sets every field it sends.
/// </summary>
public class ObjectPoolImp<T> : IObjectPool where T : class, new()
{
    /// <summary>
    /// Free objects kept beyond this number are dropped by Shrink.
    /// </summary>
    private const int KEEP_AFTER_SHRINK = 4;

    private readonly Stack<T> m_Free = new Stack<T>();

    public T AllocTyped()
    {
        return m_Free.Count > 0 ? m_Free.Pop() : new T();
    }

    /// <summary>
    /// An object already in the pool is not added twice, so a double free cannot hand it out to two users.
    /// </summary>
    public void Free(T obj)
    {
        if (obj == null || m_Free.Contains(obj))
        {
            return;
        }
        m_Free.Push(obj);
    }

    object IObjectPool.Alloc()
    {
        return AllocTyped();
    }

    void IObjectPool.Free(object obj)
    {
        Free(obj as T);
    }

    public void Shrink()
    {
        while (m_Free.Count > KEEP_AFTER_SHRINK)
        {
            m_Free.Pop();
        }
    }
}
