/*
 * Daily-energy page inside the activity centre. On show it binds its item views to windows 1, 2,
 * 3… of the energy activity and starts a once-per-second poll that lets each item notice when its
 * window changes state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ActivityEnergyController : ActivityMainSubController {
    public List<ActivityEnergyItemController> items;
    ActivityDailyEnergy m_EnergyActivity;
    /// <summary>
    /// One cached wait object is reused for every poll.
    /// </summary>
    readonly WaitForSeconds shortWait = new WaitForSeconds(1);

    public override void OnShow()
    {
        base.OnShow();

        m_EnergyActivity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Energy) as ActivityDailyEnergy;

        for (int i = 0; i < items.Count; i++) {
            // Item ids start at 1 to match ActivityDailyEnergy's window numbering.
            int id = i + 1;
            items [i].Init (id, m_EnergyActivity, this);
        }
        StartCoroutine(LongUpdate());
    }
    
    public override void OnHide()
    {
        // Stops the polling loop started in OnShow.
        StopAllCoroutines();
        base.OnHide();
    }

    public void OnHelp()
    {
        if (MainController != null && !MainController.Lock)
        {
            Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, "help_activity");
        }
    }

    IEnumerator LongUpdate()
    {
        while (true)
        {
            yield return shortWait;

            for (int i = 0; i < items.Count; i++) {
                ActivityEnergyItemController item = items [i];
                // Items mid-claim are left alone; the others redraw only when their state differs
                // from the last poll.
                if(item.IsClaiming()) continue;
                {
                    var state = item.GetState();
                    item.RefreshState();
                    var newState = item.GetState();
                    if (state != newState) item.RefreshUI(); 
                }
            }
        }
    }
}
