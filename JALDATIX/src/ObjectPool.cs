/*
 * Hands out one lazily created ObjectPoolImp<T> per element type and records every created pool in
 * a shared list.
 */
using System.Collections.Generic;

//这个类是C#的
public static class ObjectPool
{
    private static List<IObjectPool> m_AllPools = new List<IObjectPool>();

    /// <summary>
    /// Each closed generic type has its own s_Instance, so lookup needs no dictionary.
    /// </summary>
    private static class ObjectPoolContainer<T> where T : class, IObjectPool
    {
        public static T s_Instance = null;
    }

    public static ObjectPoolImp<T> Get<T>() where T : class, new()
    {
        if (ObjectPoolContainer<ObjectPoolImp<T>>.s_Instance == null)
        {
            ObjectPoolContainer<ObjectPoolImp<T>>.s_Instance = new ObjectPoolImp<T>();
            m_AllPools.Add(ObjectPoolContainer<ObjectPoolImp<T>>.s_Instance);
        }

        return ObjectPoolContainer<ObjectPoolImp<T>>.s_Instance;
    }
}
