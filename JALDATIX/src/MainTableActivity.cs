/*
 * Base for activities shown as tabs of the main activity table. By default an activity has no sub
 * controller, is always showable, and refreshes the red point when selected.
 */
using System;
public class MainTableActivity : ActivityBase
{
    public MainTableActivity(EnumActivityType type, TableActivity activityData)
    : base(type, activityData)
    {
    }


    public virtual void LoadSubController(Action<ActivityMainSubController> onLoaded)
    {
        onLoaded(null);
    }

    public virtual void TableSelect()
    {
        var mainCtrl = SingletonOnce<WorldController>.Instance;
        if (mainCtrl)
        {
            mainCtrl.TopController.m_ActivityBtn.RefreshRedPoint();
        }
    }
    
    public virtual bool CanShow()
    {
        return true;
    }
}
