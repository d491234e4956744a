/*
 * Icon activity that grants a one-off free energy reward per activity instance, read from the JSON
 * args of its table row. TryAddReward runs when the activity may auto-pop, when it is clicked, and
 * when the energy buff button is enabled. A counter in storage, keyed by the instance id, keeps
 * the grant to once.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ActivityEnergyBuff : IconActivity
{
    private ActivityExtraInfo extraInfo;
    
    public ActivityEnergyBuff(TableActivity activityData) : base(EnumActivityType.EnergyBuff, activityData)
    {
        if (!string.IsNullOrEmpty(activityData.args))
        {
            try
            {
                // A parse failure is logged and leaves extraInfo null, which disables the free
                // reward.
                extraInfo = JsonUtility.FromJson<ActivityExtraInfo>(activityData.args);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Error: ActivityEnergyBuff has invalid args. args = {0}, exception = {1}", activityData.args, e);
                extraInfo = null;
            }
        }
    }

    [Serializable]
    private class ActivityExtraInfo
    {
        /// <summary>
        /// 赠送体力
        /// </summary>
        public int freeReward;

        public int FreeReward
        {
            get { return freeReward; }
            set { freeReward = value; }
        }
    }

    public override bool CanAutoPop(int showCount)
    {
        TryAddReward();

        return base.CanAutoPop(showCount);
    }

    public override void PopByClick(Action callback = null)
    {
        TryAddReward();

        Singleton<UIManager>.Instance.OpenPopWindow("energy_activity/Prefabs/ck7_energy_activity", null, this, callback);
    }

    public void TryAddReward()
    {
        // 弹窗 | 领取赠送体力
        if (extraInfo == null)
        {
            return;
        }
        
        if (!IsOpen())
        {
            return;
        }
        
        var e = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.energyBuff;
        
        // A different instance id resets the counter, so each activity instance grants once.
        if (e.id != InstancId)
        {
            e.id = InstancId;
            e.c = 0;
        }

        // The counter is set before the reward is shown, so repeated calls skip the grant.
        if (e.c == 0)
        {
            e.c = 1;
            GameUtils.ShowReward(extraInfo.freeReward, "energy_buff_free_reward", "");
        }
    }
}
