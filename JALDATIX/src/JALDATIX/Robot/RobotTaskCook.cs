/*
 * Robot task for cookers that run a method through states: it takes a free cooker that is empty or
 * not yet cooking. It ends when that cooker's method reaches the Done state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotTaskCook : RobotTask
    {
        /// <summary>
        /// 寻找能执行任务的灶台
        /// </summary>
        /// <returns></returns>
        protected override Content FindTriggerCooker()
        {
            List<Content> cookers = LevelManager.Instance.GetMap().
                    FindCookerByMethod(method.id);

            if (cookers != null && cookers.Count > 0)
            {
                for (int i = 0; i < cookers.Count; i++)
                {
                    //没制法 ||
                    if ((cookers[i].currentMethod == null ||

                         cookers[i].currentMethod.GetCurrentStateType() == MethodStateType.Idle ||
                         cookers[i].currentMethod.GetCurrentStateType() == MethodStateType.Prepare ||
                        (int)cookers[i].currentMethod.GetCurrentStateType() == 0) &&
                        !SingletonPersistent<RobotManager>.Instance.IsCookerBusy(cookers[i]))
                    {
                        return cookers[i];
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
            // Needs both the cooker and its method; otherwise the task keeps running.
            if (m_Cooker != null &&
                m_Cooker.currentMethod != null &&
                m_Cooker.currentMethod.GetCurrentStateType() == MethodStateType.Done)
            {
                return true;
            }

            return false;
        }
        public override void OnEnded()
        {
            // Acts on the cooker's area again at its position; this must run before base.OnEnded,
            // which clears m_Cooker.
            m_Cooker.Area.OnTouchEnded(m_Cooker.transform.position);
            base.OnEnded();
        }
    }
}
