/*
 * Robot task for automatic cookers: it claims a cooker whose current method already has output.
 * While it runs it counts toward the robot's operation limit, and it ends once the waiter holds
 * the method's output food.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Robot
{
    /// <summary>
    /// 自动烹饪任务
    /// </summary>
    public class RobotTaskAuto : RobotTask
    {
        /// <summary>
        /// 寻找能执行任务的灶台
        /// </summary>
        /// <returns></returns>
        protected override Content FindTriggerCooker()
        {
            // No cooker is searched for while RobotManager reports no free operation slot.
            if (SingletonPersistent<RobotManager>.Instance.HasAvailableOp)
            {
                List<Content> cookers = LevelManager.Instance.GetMap().
                        FindCookerByMethod(method.id);
                //有锅
                if (cookers != null && cookers.Count > 0)
                {
                    for (int i = 0; i < cookers.Count; i++)
                    {
                        //有制法 有空位 & 未被任务决定
                        if (cookers[i].currentMethod != null &&
                            cookers[i].currentMethod.HaveOutput() &&
                            SingletonPersistent<RobotManager>.Instance.IsCookerBusy(cookers[i]) == false)
                        {
                            return cookers[i];
                        }
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// 任务执行是否结束
        /// </summary>
        /// <returns></returns>
        protected override bool IsTriggerEnded()
        {
            // Ends when the waiter has a food with this method's output id.
            return LevelManager.Instance.GetWaiter().HasFood(method.outputs);
        }

        public override void OnStarted(Content content)
        {
            base.OnStarted(content);
            // Each start increments OpCount and the matching OnEnded decrements it, so the count
            // tracks running tasks of this kind.
            SingletonPersistent<RobotManager>.Instance.OpCount++;
        }

        public override void OnEnded()
        {
            base.OnEnded();
            SingletonPersistent<RobotManager>.Instance.OpCount--;
        }
    }
}
