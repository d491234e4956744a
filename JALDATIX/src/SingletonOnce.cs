/***
 * 
 * 保证只有当前实例自由 不能接受复制
 **/
using UnityEngine;

public class SingletonOnce<T> : MonoBehaviour where T : Component
{
    protected static T instance;
    public static T Instance
    {
        get
        {
            // Null until some instance's Awake has run; nothing is created on demand.
            return instance;
        }
    }

    protected virtual void Awake()
    {
        //注销不需要的类
        if (instance == null)
        {
            // The first instance to wake claims the slot. A later one destroys its whole
            // GameObject, not just this component.
            instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        // A destroyed duplicate leaves the original registered.
        if (instance == this)
        {
            instance = null;
        }
    }
}
