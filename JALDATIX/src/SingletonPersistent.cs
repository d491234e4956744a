/***
 * 
 * 跨场景GameObject
 * 如果实例「持久化存在 留着备用」并且是单一被引用的
 **/
using UnityEngine;

public class SingletonPersistent<T> : MonoBehaviour where T : Component
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // An object already in the scene is used first. Otherwise one is created, and its
                // Awake runs inside AddComponent with instance still null.
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    // 自动创建一个实例
                    var go = new GameObject(typeof(T).Name);
                    instance = go.AddComponent<T>();
                    go.hideFlags |= HideFlags.DontSave;
                }
            }
            return instance;
        }
    }
    // True once an instance exists; unlike Instance it never creates one.
    public static bool HasInstance
    {
        get { return instance != null; }
    }
    protected virtual void Awake()
    {
        //注销不需要的类
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Only the first instance survives scene loads.
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
