/*
 * Plans and runs the robot's work for one food order. Init expands the food's recipe tree into a
 * flat task list in which every input task comes before the task that consumes it, and records
 * which task consumes each product. Step advances only the task at the current index. The consumer
 * map lets a finished task reserve its cooker for the next user of its output.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotOrder
    {
        //任务列表
        protected List<RobotTask> m_TaskList = new List<RobotTask>();
        //当前任务下标
        protected int m_TaskIndex;
        //原料任务 -> 使用该原料的任务
        protected Dictionary<RobotTask, RobotTask> m_Consumers = new Dictionary<RobotTask, RobotTask>();

        public void Init(Food food)
        {
            // Tasks are appended depth first: for a dish D made from A and B, each with its own
            // method, the list is [A, B, D], with A and B both mapped to D.
            VisitMethod(food.data.id, ref m_TaskList);
        }

        public bool Step()
        {
            // Returns true only when the current task started or finished in this call; an empty
            // list or a finished order returns false.
            if (m_TaskIndex >= 0 &&
                m_TaskIndex < m_TaskList.Count)
            {
                RobotTask task = m_TaskList[m_TaskIndex];
                if (task.Step())
                {
                    //已完成执行任务
                    if (task.IsDone())
                    {
                        //前往下一个任务
                        m_TaskIndex++;
                    }

                    return true;
                }
            }
            return false;
        }

        public bool IsCookerBusy(Content cooker)
        {
            // Checks every task, including finished ones; OnEnded clears a task's cookers, so
            // finished tasks no longer match.
            for(int i = 0; i < m_TaskList.Count; i++)
            {
                if (m_TaskList[i].IsCookerBusy(cooker))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 任务是否执行完
        /// </summary>
        public bool IsReady
        {
            get
            {
                // An order whose food has no method gets an empty list and is ready at once.
                return m_TaskIndex >= m_TaskList.Count;
            }
        }

        /// <summary>
        /// 插入一个新任务
        /// </summary>
        /// <param name="task"></param>
        public void InsertTask(RobotTask task)
        {
            m_TaskList.Insert(m_TaskIndex + 1, task);
            // The inserted task makes the current task's product, so it feeds the same consumer.
            RobotTask consumer;
            if (m_Consumers.TryGetValue(m_TaskList[m_TaskIndex], out consumer))
                m_Consumers[task] = consumer;
        }

        /// <summary>
        /// 判断并占用原子
        /// </summary>
        /// <param name="content"></param>
        public void LockAtomicityCooker(Content content)
        {
            // Nothing is reserved when the current task is the last one.
            if (m_TaskIndex >= m_TaskList.Count - 1)
                return;
            // Reserves the cooker for the task that consumes the current task's output so other
            // orders do not pick it while its output waits to be used.
            RobotTask consumer;
            if (m_Consumers.TryGetValue(m_TaskList[m_TaskIndex], out consumer))
            {
                consumer.AddAtomicity(content);
                return;
            }
            // If no consumer is recorded, the next task in the list gets the reservation instead.
            m_TaskList[m_TaskIndex + 1].AddAtomicity(content);
        }

        /// <summary>
        /// 找出相关联的制法
        /// </summary>
        void VisitMethod(int foodId, ref List<RobotTask> taskList)
        {
            TableMethods method = LevelManager.Instance.CurrentWorlMap.tableManager.GetMethods((TableMethods item) =>
            {
                // Uses the first method whose output is this food; a food with no method adds no
                // task.
                return item.outputs == foodId;
            });

            if (method != null)
            {
                List<RobotTask> inputTasks = new List<RobotTask>();
                //需要原料
                if (method.inputs != null)
                {
                    for (int i = 0; i < method.inputs.Length; i++)
                    {
                        int countBefore = taskList.Count;
                        VisitMethod(method.inputs[i], ref taskList);
                        // The last task added by the input's recursion is that input's own task,
                        // because it is appended after its own inputs.
                        if (taskList.Count > countBefore)
                            inputTasks.Add(taskList[taskList.Count - 1]);
                    }
                }

                RobotTask task = RobotTask.Create(method, this);
                taskList.Add(task);
                for (int i = 0; i < inputTasks.Count; i++)
                    m_Consumers[inputTasks[i]] = task;
            }
        }
    }
}
