/*
 * Shows up to one activity entry per display slot on the level-lost popup, then can chain into the
 * next popup when the player continues. The entries arrive as a list through the open argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityInLevelLoseController : UIPopWindow
{
    public LoseModeSpriteCtrl[] ctrls;

    private List<ActivityInLevelLoseInfo> infos;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        // Any other argument type turns into null, and then the slots are left in whatever state
        // they were in before.
        infos = arg as List<ActivityInLevelLoseInfo>; 
        if(infos!=null&&infos.Count>0)
        {
            for (int i = 0; i < ctrls.Length; i++)
            {
                // Slots past the end of the list get null and are hidden. Example: 3 slots and 2
                // infos show slots 0 and 1 and hide slot 2.
                var info = i < infos.Count ? infos[i] : null;
                ctrls[i].gameObject.SetActive(info!=null);
                if (info != null)
                {
                    ctrls[i].Init(info);
                }
            }
        }
    }

    public void OnContinue()
    {
        // The more_quest popup is placed in the inherited callback instead of being opened
        // directly, and the callback is set before the window closes.
        m_CallBack = () =>
        {
            Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/more_quest", null, null, null, false);
        };
        OnBtnClose();
    }
}
