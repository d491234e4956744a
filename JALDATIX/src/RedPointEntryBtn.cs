/*
 * Refreshes its red point on Start through an overridable hook that does nothing by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedPointEntryBtn : MonoBehaviour
{
    public RedPointController redPointCtrl;
    protected virtual void Start()
    {
        RefreshRedPoint();
    }

    public virtual void RefreshRedPoint()
    {

    }
}
