/*
 * Robot task for fast food and exchange methods: it uses the base cooker search only when an
 * operation slot is free. It ends through the weight-driven check and holds one OpCount while
 * running.
 */
using UnityEngine;

namespace JALDATIX.Robot
{
    /// <summary>
    /// 快餐烹饪任务
    /// </summary>
    public class RobotTaskSnack : RobotTask
    {
        /// <summary>
        /// 寻找能执行任务的灶台
        /// </summary>
        /// <returns></returns>
        protected override Content FindTriggerCooker()
        {
            if (SingletonPersistent<RobotManager>.Instance.HasAvailableOp)
            {
                return base.FindTriggerCooker();
            }
            return null;
        }

        /// <summary>
        /// 任务执行是否结束
        /// </summary>
        /// <returns></returns>
        protected override bool IsTriggerEnded()
        {
            // May insert a follow-up task when the cooker produced a different output.
            return IsWeightDrivedEnded();
        }

        public override void OnStarted(Content content)
        {
            base.OnStarted(content);
            SingletonPersistent<RobotManager>.Instance.OpCount++;
        }

        public override void OnEnded()
        {
            base.OnEnded();
            SingletonPersistent<RobotManager>.Instance.OpCount--;
        }
    }
}
