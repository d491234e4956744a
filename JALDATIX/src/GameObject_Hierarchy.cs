/*
 * Reparents a GameObject by forwarding to the Transform ChangeParent extension.
 */
using UnityEngine;

public static class GameObject_Hierarchy
{
    public static void ChangeParent(this GameObject _this, GameObject parent, bool resetMat = true)
    {
        _this.transform.ChangeParent(parent.transform, resetMat);
    }

    public static void ChangeParent(this GameObject _this, GameObject parent, Vector3 localPosition)
    {
        // Passes false and then sets localPosition, so the given position applies relative to the
        // new parent.
        _this.transform.ChangeParent(parent.transform, false);
        _this.transform.localPosition = localPosition;
    }
}
