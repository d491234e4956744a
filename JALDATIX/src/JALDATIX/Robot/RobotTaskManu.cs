/*
 * Robot task that picks a cooker as the base task does and ends in the same Step that starts it.
 */
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotTaskManu : RobotTask
    {
        /// <summary>
        /// 寻找能执行任务的灶台
        /// </summary>
        /// <returns></returns>
        protected override Content FindTriggerCooker()
        {
            return base.FindTriggerCooker();
        }

        /// <summary>
        /// 任务执行是否结束
        /// </summary>
        /// <returns></returns>
        protected override bool IsTriggerEnded()
        {
            return true;
        }
    }
}
