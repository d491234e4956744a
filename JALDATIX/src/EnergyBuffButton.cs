/*
 * Shows the energy cost while the energy-cost buff is active: base cost, reduced cost and a
 * countdown to the buff's end. It caches the buff's cost and end time and reloads them when the
 * countdown runs out. Once no buff time remains it hides itself and reveals m_ExclusiveObject
 * instead. A claimed cost-reducing prop that lowers the cost triggers a delayed reload and a
 * highlight animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnergyBuffButton : MonoBehaviour, IEventHandler<PropsClaimedEvent>
{
    public GameObject m_ExclusiveObject;
    public Text m_OriginEnergyText;
    public Text m_BuffEnergyText;
    public Text m_TimeText;
    public Animator m_EffectAnimator;
    
    /// <summary>
    /// Enabling also gives the energy buff activity a chance to grant its free reward.
    /// </summary>
    private void OnEnable()
    {
        var activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.EnergyBuff);
        if (activity != null)
        {
            var a = activity as ActivityEnergyBuff;
            if (a != null)
            {
                a.TryAddReward();
            }
        }
        EventManager.Instance.Subscribe(this);
        if (m_ExclusiveObject)
        {
            m_ExclusiveObject.SetActive(false);
        }
        m_OriginEnergyText.text = Singleton<Globals>.Instance.V.energyCost.ToString();
        Refresh();
    }

    private void OnDisable()
    {
        EventManager.Instance.Unsubscribe(this);
    }
    
    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe(this);
    }
    
    /// <summary>
    /// Refresh runs every frame so the countdown text stays current.
    /// </summary>
    private void Update()
    {
        Refresh();
    }

    public void OnNotify(PropsClaimedEvent message)
    {
        if (message != null)
        {
            if (message.propsId == (int) EnumProps.EnergyCostReducing || message.propsId == (int) EnumProps.EnergyCostReducingMin)
            {
                var newEnergyCost = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
                // The cached cost is not updated here, so the check compares the new cost with the
                // cost shown before the purchase. DelayPlayEffect reloads it and plays the
                // highlight only when a cost was already cached and the new one is lower.
                if (energyCost > 0 && newEnergyCost < energyCost)
                {
                    //动效
                    StartCoroutine(DelayPlayEffect(0.5f));
                }
            }
        }
    }

    #region private
    
    private int endTime;
    private int countdown;
    private int energyCost;
    
    /// <summary>
    /// Buff data is reloaded when nothing is cached or the last countdown expired. Example: endTime
    /// 1000 at time 940 gives 60 seconds. If the buff ended, a second reload picks up any newer end
    /// time before the button hides.
    /// </summary>
    private void Refresh()
    {
        if (endTime <= 0 || countdown <= 0)
        {
            RefreshBuff();
        }
        countdown = endTime - NewTimeUtils.GetLocalStableTime();
        if (countdown <= 0)
        {
            //下一次刷新会更新基础时间
            RefreshBuff();
            countdown = endTime - NewTimeUtils.GetLocalStableTime();
            if (countdown <= 0)
            {
                SetNodeActive(false);
                return;
            }
        }
        //刷新时间
        m_TimeText.text = Utils.GetTimeString2(countdown);
    }

    /// <summary>
    /// Hiding deactivates this object, which unsubscribes from prop events through OnDisable.
    /// </summary>
    private void SetNodeActive(bool active)
    {
        gameObject.SetActive(active);
        //赠送期
        if (m_ExclusiveObject)
        {
            m_ExclusiveObject.SetActive(!active);
        }
    }
    
    //物品购买刷新（快速刷新）
    private void RefreshBuff()
    {
        energyCost = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
        endTime = Singleton<PlayerBuffManager>.Instance.GetBuffEndTime(1);
        m_BuffEnergyText.text = energyCost.ToString();
    }
    
    //道具购买动效
    private IEnumerator DelayPlayEffect(float duration)
    {
        yield return new WaitForSeconds(duration);
        RefreshBuff();
        if (m_EffectAnimator)
        {
            m_EffectAnimator.SetTrigger("show");
        }
    }
    
    #endregion
}
