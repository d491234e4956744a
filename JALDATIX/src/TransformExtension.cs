/*
 * Transform helpers for reparenting, resetting local transforms, and clearing or searching
 * children. The Bezier methods tween a parameter t from 0 to 1 with DOTween and write the curve
 * point to position or localPosition on each step.
 */
using DG.Tweening;
using UnityEngine;

public static class TransformExtension
{
    public static void ChangeParent(this Transform _this, Transform parent, bool resetMat = true)
    {
        if (_this == null)
        {
            return;
        }

        // SetParent keeps the world pose by default. With resetMat, the local scale, rotation and
        // position are then overwritten, snapping the object onto the parent's origin.
        _this.SetParent(parent);

        if (resetMat)
        {
            _this.localScale = Vector3.one;
            _this.localEulerAngles = Vector3.zero;
            _this.localPosition = Vector3.zero;
        }
    }

    public static void Reset(this Transform _this)
    {
        if (_this == null)
        {
            return;
        }
        _this.localScale = Vector3.one;
        _this.localRotation = Quaternion.identity;
        _this.localPosition = Vector3.zero;
    }

    public static void ResetPositionZ(this Transform _this)
    {
        if (_this == null)
        {
            return;
        }
        Vector3 pos = _this.localPosition;
        pos.z = 0;
        _this.localPosition = pos;
    }

    public static void SetPositionY(this Transform t, float y)
    {
        // Works in world space, unlike the local-space helpers above.
        var p = t.position;
        p = new Vector3(p.x, y, p.z); // 保持x和z不变
        t.position = p;
    }

    /// <summary>
    /// The first T on a child or deeper, depth first (this object itself is not looked at); null
    /// if none.
    /// </summary>
    public static T FindChildTypeRecursive<T>(this Transform _this) where T : Component
    {
        for (int i = 0; i < _this.childCount; i++)
        {
            Transform child = _this.GetChild(i);
            // Each child is tested before its own subtree, and the first hit returns, so a deep
            // match under an earlier sibling beats a later sibling itself.
            T found = child.GetComponent<T>();
            if (found == null)
            {
                found = child.FindChildTypeRecursive<T>();
            }
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void RemoveAllChildren(this Transform parent)
    {
        if (parent.childCount <= 0)
            return;
        var all = new System.Collections.Generic.List<GameObject>();
        // Children are gathered first so the hierarchy isn't iterated while being changed. Destroy
        // is deferred to the end of the frame, so childCount stays the same until then.
        foreach (Transform child in parent)
        {
            all.Add(child.gameObject);
        }
        foreach (var arr0 in all)
        {
            Object.Destroy(arr0);
        }
    }

    public static Tweener DoBezier(this Transform tr, Vector3 controlPos, Vector3 endPos, float duration,
        Space relativeTo = Space.World)
    {
        float t = 0f;
        // The start point is read once, when DoBezier is called, in the same space as the control
        // and end points.
        var p0 = relativeTo == Space.World ? tr.position : tr.localPosition;
        var p1 = controlPos;
        var p2 = endPos;

        // An ease set on the returned Tweener reshapes t over time, changing speed along the path
        // but not its shape.
        return DOTween.To(
                () => t,
                param =>
                {
                    t = param;
                    // Quadratic Bezier. At t = 0.5 the weights are 0.25, 0.5 and 0.25, which puts
                    // the point halfway between the chord midpoint and the control point.
                    var result = (1 - t) * (1 - t) * p0 + 2 * t * (1 - t) * p1 + t * t * p2;
                    if (relativeTo == Space.World)
                        tr.position = result;
                    else
                        tr.localPosition = result;
                }, 1, duration);
    }

    public static Tweener DoBezier(this Transform tr, Vector3 controlPos1, Vector3 controlPos2, Vector3 endPos,
        float duration, Space relativeTo = Space.World)
    {
        float t = 0f;
        var p0 = relativeTo == Space.World ? tr.position : tr.localPosition;
        var p1 = controlPos1;
        var p2 = controlPos2;
        var p3 = endPos;

        return DOTween.To(
                () => t,
                param =>
                {
                    t = param;
                    // Cubic Bezier. At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125. The
                    // path passes through p0 and p3 but generally not through the two control
                    // points.
                    var result = (1 - t) * (1 - t) * (1 - t) * p0 + 3 * t * (1 - t) * (1 - t) * p1 +
                                 3 * (1 - t) * t * t * p2 + t * t * t * p3;
                    if (relativeTo == Space.World)
                        tr.position = result;
                    else
                        tr.localPosition = result;
                }, 1, duration);
    }
}
