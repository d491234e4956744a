using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks and clears a GameObject's children: find by name through all descendants, remove all.
/// </summary>
public static class GameObjectVisitor
{
    //! 递归遍历所有子孙元素，返回第一个名字为name的子元素
    public static GameObject FindChild(this GameObject _this, string name)
    {
        foreach (Transform child in _this.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = child.gameObject.FindChild(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    //! 递归遍历所有子孙元素，添加所有名字为name的子元素 至 objs
    public static void FindChildren(this GameObject _this, string name, List<GameObject> objs)
    {
        foreach (Transform child in _this.transform)
        {
            if (child.name == name)
            {
                objs.Add(child.gameObject);
            }
            child.gameObject.FindChildren(name, objs);
        }
    }

    /// <summary>
    /// Destroys every child at the end of the frame; until then they still count as children.
    /// </summary>
    public static void RemoveAllChildren(GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        foreach (Transform child in parent.transform)
        {
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Destroys every child at once, so the parent is empty on return.
    /// </summary>
    public static void RemoveAllChildrenImmediate(GameObject parent)
    {
        if (parent == null)
        {
            return;
        }
        var children = new List<GameObject>();
        foreach (Transform child in parent.transform)
        {
            children.Add(child.gameObject);
        }
        foreach (GameObject child in children)
        {
            Object.DestroyImmediate(child);
        }
    }
}
