/*
 * Adds or looks up a MonoBehaviour on the script's own GameObject, returning null when the script
 * itself is null or destroyed.
 */
using UnityEngine;


public static class MonoBehaviour_MonoBehaviour
{
    public static T AddComponent<T>(this MonoBehaviour _this) where T : MonoBehaviour
    {
        if (_this == null)
        {
            return default(T);
        }
        return _this.gameObject.AddComponent<T>();
    }

    public static T GetComponent<T>(this MonoBehaviour _this) where T : MonoBehaviour
    {
        if (_this == null)
        {
            return default(T);
        }
        return _this.gameObject.GetComponent<T>();
    }
}
