/*
 * Skip button window that fires a GuideSkipEvent through EventManager.
 */
using UnityEngine;

public class GuideSkip : UIGuideWindow
{
    void Start()
    {

    }

    public void OnSkip()
    {
        EventManager.Instance.Trigger<GuideSkipEvent>().Trigger();
    }
}
