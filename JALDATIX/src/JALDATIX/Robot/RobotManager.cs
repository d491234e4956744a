using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.Robot
{
    /// <summary>
    /// While running, every order line of the customers gets a RobotOrder (the cooking tasks that
    /// make that food, ingredients first). Whenever the waiter stands idle with nothing queued, the
    /// robot does one thing: serve a carried dish to a customer who wants it, else throw burnt or
    /// unwanted food away when the hands are full, else advance the cooking of the oldest orders
    /// (at most as many at once as the waiter can carry). OpCount counts the cooker outputs that
    /// tasks are collecting; HasAvailableOp stays true while the waiter's hands can take another.
    /// </summary>
    public class RobotManager : SingletonPersistent<RobotManager>
    {
        private bool m_IsRunning;
        private readonly List<RobotOrder> m_Orders = new List<RobotOrder>();
        private readonly List<Food> m_OrderFoods = new List<Food>();

        public int OpCount { get; set; }

        public bool IsRunning
        {
            get { return m_IsRunning; }
        }

        public bool HasAvailableOp
        {
            get { return OpCount < MaxOpCount; }
        }

        int MaxOpCount
        {
            get
            {
                Waiter waiter = LevelManager.Instance != null ? LevelManager.Instance.GetWaiter() : null;
                return waiter != null ? waiter.foodLimit : 2;
            }
        }

        public void StartRobot()
        {
            m_IsRunning = true;
        }

        public void StopRobot()
        {
            m_IsRunning = false;
            Clean();
        }

        /// <summary>
        /// Forgets the current level's orders (level left, restarted or settled); a running robot
        /// keeps running and plans again from the customers it finds.
        /// </summary>
        public void Clean()
        {
            m_Orders.Clear();
            m_OrderFoods.Clear();
            OpCount = 0;
        }

        public bool IsCookerBusy(Content cooker)
        {
            for (int i = 0; i < m_Orders.Count; i++)
            {
                if (m_Orders[i].IsCookerBusy(cooker))
                {
                    return true;
                }
            }
            return false;
        }

        void Update()
        {
            if (!m_IsRunning)
            {
                return;
            }
            LevelManager levelMan = LevelManager.Instance;
            if (levelMan == null || levelMan.IsPauseGame() || !levelMan.IsGameRunning() || levelMan.GetMap() == null)
            {
                return;
            }
            Waiter waiter = levelMan.GetWaiter();
            List<AICustomer> customers = levelMan.GetCustomerList();
            if (waiter == null || waiter.renderer == null || customers == null)
            {
                return;
            }

            SyncOrders(customers);

            if (waiter.taskQueue.Count > 0 || waiter.nextState != null || !(waiter.state is WaiterIdleState))
            {
                return;
            }
            if (TryServe(customers, waiter) || TryThrowAway(customers, waiter, levelMan.GetMap()))
            {
                return;
            }
            ReplanLostDishes(waiter);
            StepOrders();
        }

        /// <summary>
        /// Keeps one order per order line of the customers now ordering: lines served or gone with
        /// their customer drop their order, new lines get one.
        /// </summary>
        void SyncOrders(List<AICustomer> customers)
        {
            List<Food> wanted = new List<Food>();
            for (int i = 0; i < customers.Count; i++)
            {
                Customer customer = customers[i].customer;
                if (customer != null && customer.IsOrderState())
                {
                    wanted.AddRange(customer.orders);
                }
            }

            for (int i = m_OrderFoods.Count - 1; i >= 0; i--)
            {
                if (!wanted.Contains(m_OrderFoods[i]))
                {
                    m_OrderFoods.RemoveAt(i);
                    m_Orders.RemoveAt(i);
                }
            }
            for (int i = 0; i < wanted.Count; i++)
            {
                if (wanted[i].data != null && !m_OrderFoods.Contains(wanted[i]))
                {
                    m_OrderFoods.Add(wanted[i]);
                    m_Orders.Add(NewOrder(wanted[i]));
                }
            }
            if (m_Orders.Count == 0)
            {
                // Tasks dropped with their order cannot give their slot back, so it is reset here.
                OpCount = 0;
            }
        }

        static RobotOrder NewOrder(Food food)
        {
            RobotOrder order = new RobotOrder();
            order.Init(food);
            return order;
        }

        bool TryServe(List<AICustomer> customers, Waiter waiter)
        {
            for (int i = 0; i < waiter.foodList.Count; i++)
            {
                Food food = waiter.foodList[i];
                if (food == null || food.data == null || food.Scorched)
                {
                    continue;
                }
                for (int j = 0; j < customers.Count; j++)
                {
                    Customer customer = customers[j].customer;
                    if (customer != null && customer.IsOrderState()
                        && (customer.IsInOrder(food.data.id) || customer.IsHungry && food.IsDish))
                    {
                        // The same path as a tap on the customer's order bubble.
                        customer.OnOrderFrameClicked();
                        return true;
                    }
                }
            }
            return false;
        }

        bool TryThrowAway(List<AICustomer> customers, Waiter waiter, Map map)
        {
            bool throwAway = false;
            for (int i = 0; i < waiter.foodList.Count; i++)
            {
                if (waiter.foodList[i].Scorched)
                {
                    throwAway = true;
                }
            }
            if (!throwAway && waiter.foodList.Count >= waiter.foodLimit)
            {
                throwAway = true;
                for (int i = 0; i < waiter.foodList.Count && throwAway; i++)
                {
                    if (IsWanted(customers, waiter.foodList[i]))
                    {
                        throwAway = false;
                    }
                }
            }
            if (!throwAway)
            {
                return false;
            }

            Content garbage = map.FindGarbage();
            if (garbage == null || garbage.Area == null)
            {
                return false;
            }
            return garbage.Area.OnTouchEnded(garbage.transform.position);
        }

        static bool IsWanted(List<AICustomer> customers, Food food)
        {
            if (food.data == null)
            {
                return false;
            }
            for (int i = 0; i < customers.Count; i++)
            {
                Customer customer = customers[i].customer;
                Food line;
                if (customer != null && customer.IsOrderState()
                    && (customer.IsInOrder(food.data.id) || customer.IsRawInOrder(food.data.id, out line)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An order whose tasks are all done but whose dish the idle waiter does not carry (thrown
        /// away, or never collected) is planned again.
        /// </summary>
        void ReplanLostDishes(Waiter waiter)
        {
            for (int i = 0; i < m_Orders.Count; i++)
            {
                if (m_Orders[i].IsReady && !waiter.HasFood(m_OrderFoods[i].data.id, false))
                {
                    m_Orders[i] = NewOrder(m_OrderFoods[i]);
                }
            }
        }

        /// <summary>
        /// Steps the oldest unfinished orders, no more than the waiter can carry, and stops at the
        /// first one that acted this tick.
        /// </summary>
        void StepOrders()
        {
            int active = 0;
            for (int i = 0; i < m_Orders.Count && active < MaxOpCount; i++)
            {
                if (m_Orders[i].IsReady)
                {
                    continue;
                }
                active++;
                if (m_Orders[i].Step())
                {
                    return;
                }
            }
        }
    }
}
