/*
 * Null-tolerant component lookup helpers: a null or destroyed object yields null rather than an
 * exception, and GetOrCreateComponent adds the component when none is found. The Component
 * overloads forward to the GameObject ones through the component's gameObject and accept only
 * MonoBehaviour types.
 */
using UnityEngine;

public static class GameObject_MonoBehaviour
{
    public static T SafeGetComponent<T>(this GameObject _this) 
        where T : UnityEngine.Component
    {
        if( _this == null )
            return default(T);

        return _this.GetComponent<T>();
    }

    public static T GetOrCreateComponent<T>(this GameObject _this) 
        where T : UnityEngine.Component
    {
        if(_this == null)
            return default(T);
        T t = _this.GetComponent<T>();
        // Uses Unity's null comparison, so a missing component leads to AddComponent.
        if(t == null)
            return _this.AddComponent<T>();
        return t;
    }
}

public static class Component_Extension
{
    public static T SafeGetComponent<T>(this Component _this)
    where T : UnityEngine.MonoBehaviour
    {
        if(_this == null) return default(T);
        return GameObject_MonoBehaviour.SafeGetComponent<T>(_this.gameObject);
    }

    public static T GetOrCreateComponent<T>(this Component _this)
        where T : UnityEngine.MonoBehaviour
        {
        if (_this == null) return default(T);
        return GameObject_MonoBehaviour.GetOrCreateComponent<T>(_this.gameObject);
    }
}
