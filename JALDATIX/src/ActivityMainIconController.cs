/*
 * Shows the home-screen button that opens the activity window, with a red point built from all
 * activities together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivityMainIconController : RedPointEntryBtn
{
    public RedPointController redPointController;

    protected override void Start()
    {
        base.Start();
        // Visibility is decided once at Start, so it is not updated later on this object.
        gameObject.SetActive(ActivityManager.Instance.CanShowMainTableIcon());
    }

    /// <summary>
    /// 刷新红点
    /// </summary>
    public override void RefreshRedPoint()
    {
        redPointController.Show(ActivityManager.Instance.GetRedPointData());
    }

    public void ShowAnim()
    {
        // The trigger is reset first so an unconsumed earlier trigger doesn't leave a second show
        // pending.
        GetComponent<Animator>().ResetTrigger("show");
        GetComponent<Animator>().SetTrigger("show");
    }

    public void OnClick()
    {
        // RefreshRedPoint is passed as the callback so the red point updates after the window flow
        // ends.
        ActivityManager.Instance.OpenMainTableActivity(this.transform.position, RefreshRedPoint);
    }
}
