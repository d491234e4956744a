/*
 * Lets a MonoBehaviour search its descendants by name directly, forwarding to the matching
 * GameObject extensions on its own gameObject.
 */
using UnityEngine;
using System.Collections.Generic;


public static class MonoBehaviourVisitor
{
    //! 递归遍历所有子孙元素，返回第一个名字为name的子元素
    public static GameObject FindChild(this MonoBehaviour _this, string name)
    {
        return _this.gameObject.FindChild(name);
    }

    //! 递归遍历所有子孙元素，添加所有名字为name的子元素 至 objs
    public static void FindChildren(this MonoBehaviour _this, string name, List<GameObject> objs)
    {
        _this.gameObject.FindChildren(name, objs);
    }
}
