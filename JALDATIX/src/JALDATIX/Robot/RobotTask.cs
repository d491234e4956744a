/*
 * Base robot task: one recipe method carried out on one cooker, moving from Idle to Doing to Done.
 * Each Step call first tries, while idle, to find and start a cooker, then, while doing, asks
 * whether the work has ended. Subclasses decide how a cooker is picked and when the task ends, and
 * Create picks the subclass from the method's type. A task can also hold a second, reserved
 * cooker, so that RobotManager treats it as busy until the task ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Robot
{
    /// <summary>
    /// 机器任务基类
    /// </summary>
    public class RobotTask
    {
        public enum RT_State
        {
            Idle,
            Doing,
            Done,
        }

        //机器执行的烹饪原子
        public TableMethods method;
        //指挥任务的父指针
        public RobotOrder master;
        //机器状态
        protected RT_State m_State;
        //开始烹饪用的锅
        protected Content m_Cooker;
        //原子化的锅
        protected Content m_AtomicityCooker;
        //结算是否通过质量触发
        protected bool isDriveByWeight;

        public bool Step()
        {
            bool ret = false;

            //[待分配]寻找执行任务的灶具
            if (m_State == RT_State.Idle)
            {
                // Starting and ending are checked in the same call, so a task whose end condition
                // already holds goes from Idle to Done in a single Step.
                Content cooker = FindTriggerCooker();
                if (cooker != null)
                {
                    OnStarted(cooker);
                    ret = true;
                }
            }

            //执行中技能结束
            if (m_State == RT_State.Doing && 
                IsTriggerEnded())
            {
                OnEnded();
                ret = true;
            }

            // True if the state changed in this call.
            return ret;
        }

        public virtual bool IsCookerBusy(Content cooker)
        {
            // Reports both the cooker in use and the reserved cooker as busy.
            return m_Cooker == cooker ||
                   m_AtomicityCooker == cooker;
        }

        #region Virtual
        /// <summary>
        /// 寻找能执行任务的灶具（覆写）
        /// </summary>
        /// <returns></returns>
        protected virtual Content FindTriggerCooker()
        {
            // Takes the first cooker for this method that can start and that no task in any order
            // is using or holding.
            List<Content> cookers = LevelManager.Instance.GetMap().
                    FindCookerByMethod(method.id);
            if (cookers != null && cookers.Count > 0)
            {
                for (int i = 0; i < cookers.Count; i++)
                {
                    if(cookers[i].CanStart() && 
                       SingletonPersistent<RobotManager>.Instance.IsCookerBusy(cookers[i]) == false)
                    {
                        return cookers[i];
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// 任务执行是否结束（覆写）
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsTriggerEnded()
        {
            // The base task never ends, so a task of an unmapped method type stays Doing.
            return false;
        }

        /// <summary>
        /// 质量驱动是否完成
        /// </summary>
        /// <returns></returns>
        protected bool IsWeightDrivedEnded()
        {
            // A missing cooker, or one that is not weight driven, counts as ended at once.
            if (m_Cooker != null && m_Cooker.IsWeightDrived())
            {
                //制法初始化
                if (m_Cooker.nextMethod == null)
                    m_Cooker.MakeMethodByWeight();

                //有输出
                if (m_Cooker.nextMethod != null &&
                    m_Cooker.nextMethod.HaveOutput())
                {
                    //结算结果与当前任务同
                    if (m_Cooker.nextMethod.IsEquals(method.id) ||
                        m_Cooker.nextMethod.OutputId == method.outputs)
                    {
                        // The output matches this task, so the cooker is held for the task that
                        // consumes it before this task ends.
                        master.LockAtomicityCooker(m_Cooker);
                        return true;
                    }
                    else
                    {
                        //执行了错误的制法
                        //找制定的制法
                        int material = m_Cooker.nextMethod.OutputId;
                        // Example: this task should output 50 but the cooker produced 30. A method
                        // that outputs 50 and takes 30 as an input is inserted after this task and
                        // given the cooker, and this task ends.
                        TableMethods newMethod = LevelManager.Instance.CurrentWorlMap.tableManager.
                            GetMethods((TableMethods item) =>
                            {
                                return item.outputs == method.outputs &&
                            //制法的输入是产物 
                                      Utils.ArrayFindIndex(item.inputs, (int inputId) => { return inputId == material; }) >= 0;
                            });

                        if (newMethod != null)
                        {
                            //插入新的制法
                            RobotTask newTask = RobotTask.Create(newMethod, master);
                            master.InsertTask(newTask);
                            newTask.AddAtomicity(m_Cooker);
                            return true;
                        }
                        else
                        {
                            // If no such method exists, the task stays Doing and is checked again
                            // on the next Step.
                            Debug.LogFormat("Error: weight drived method NOT found. output[{0}] != target[{1}]", material, method.id);
                            return false;
                        }
                    }
                }
                else
                {
                    // With no output yet, the task keeps waiting.
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 任务设置状态
        /// <summary>
        /// 任务是否执行完
        /// </summary>
        /// <returns></returns>
        public bool IsDone()
        {
            return m_State == RT_State.Done;
        }

        /// <summary>
        /// 执行开始状态
        /// </summary>
        /// <param name="content"></param>
        public virtual void OnStarted(Content content)
        {
            m_State = RT_State.Doing;
            m_Cooker = content;
            // Passes the cooker's position to its area's OnTouchEnded handler as the task starts.
            m_Cooker.Area.OnTouchEnded(m_Cooker.transform.position);
        }

        /// <summary>
        /// 执行结束状态
        /// </summary>
        public virtual void OnEnded()
        {
            // Clearing both cookers frees them for other tasks' busy checks.
            m_Cooker = null;
            m_AtomicityCooker = null;
            m_State = RT_State.Done;
        }

        /// <summary>
        /// 原子制法
        /// </summary>
        /// <param name="cooker"></param>
        public void AddAtomicity(Content cooker)
        {
            // Only one reserved cooker is kept; a later call replaces the earlier one.
            m_AtomicityCooker = cooker;
        }

        /// <summary>
        /// 静态初始化
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static RobotTask Create(TableMethods method, RobotOrder master)
        {
            RobotTask task = null;

            // FastFood and Exchange share the snack task, and any other unlisted type gets this
            // base class, whose task never ends.
            switch((MethodsType)method.type)
            {
                case MethodsType.FastFood:
                case MethodsType.Exchange:
                    task = new RobotTaskSnack();
                    break;

                case MethodsType.Auto:
                    task = new RobotTaskAuto();
                    break;

                case MethodsType.Manu:
                    task = new RobotTaskManu();
                    break;

                case MethodsType.Cook:
                    task = new RobotTaskCook();
                    break;

                case MethodsType.Multi:
                    task = new RobotTaskMulti();
                    break;

                case MethodsType.MultiTiled:
                    task = new RobotTaskMultiTiled();
                    break;

                default:
                    task = new RobotTask();
                    break;
            }

            // Method and master are set after construction, so subclass constructors cannot use
            // them.
            task.method = method;
            task.master = master;

            return task;
        }
        #endregion
    }
}
