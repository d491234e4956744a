/*
 * Tab for one avatar type that shows the red-point count for that type. The count is refreshed at
 * Start and after each DressupProductClicked event.
 */
using UnityEngine;

public class DressupBookMark : TabAnimator,IEventHandler<DressupProductClicked>
{
    public AvatarType m_AvatarType;

    RedPointController m_RedPointCtrl;

    public AvatarType Type
    {
        get { return m_AvatarType; }
    }


    protected override void Start()
    {
        base.Start();
        m_RedPointCtrl = GetComponentInChildren<RedPointController>();
        RefreshRedPoint();
        EventManager.Instance.Subscribe<DressupProductClicked>(this);
    }
    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<DressupProductClicked>(this);
    }
    private void RefreshRedPoint()
    {
        // A tab with no RedPointController child shows no count.
        if (!m_RedPointCtrl)
        {
            return;
        }
        int num = AvatarController.GetRedPointNum(m_AvatarType);
        // A zero count hides the whole badge object, not just its number.
        if (num == 0)
        {
            m_RedPointCtrl.gameObject.SetActive(false);
            return;
        }
        m_RedPointCtrl.gameObject.SetActive(true);
        m_RedPointCtrl.Show(new RedPointData() { Type = RedPointType.Number, Num = num });
    }

    public void OnNotify(DressupProductClicked message)
    {
        RefreshRedPoint();
    }
}
