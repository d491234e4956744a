/*
 * Models a customer's progress at the bar as state objects: a base class with no-op hooks, a
 * singleton factory that holds a single shared instance of each state, and concrete checkout and
 * leave states. Because one instance serves every customer, the states keep no per-customer data
 * and act only through the Customer passed in. Checking out turns the order into coins or a like,
 * hands any bill to the level manager, and moves the customer to the leave state.
 */
using JALDATIX.LevelBuff;
using UnityEngine;

public class CustomerBarState
{
	public virtual void OnEnter(Customer customer) { }
	public virtual void OnExit(Customer customer) { }
	public virtual void OnServed(Customer customer, Waiter waiter) { }
    /// <summary>
    /// The base default reports checked out; the checkout state overrides it to return false.
    /// </summary>
    public virtual bool IsCheckedout() { return true; }
    public virtual void OnAvatarClicked(Customer customer) { }

    /// <summary>
    /// Queues a serve task for this customer on whichever waiter the level manager returns.
    /// </summary>
    public void CreateTask(Customer customer)
    {
        var waiter = LevelManager.Instance.GetWaiter();
        var task = new ServeTask(waiter, customer);
        waiter.AddTask(task);
    }
}

public class CustomerBarStateFactory : Singleton<CustomerBarStateFactory>
{
    private CustomerThinkingState thinking = new CustomerThinkingState();
    private CustomerOrderedState ordered = new CustomerOrderedState();
    private CustomerCheckingoutState checkingout = new CustomerCheckingoutState();
    private CustomerLeavedState leaved = new CustomerLeavedState();

    public CustomerThinkingState Thinking { get { return thinking; } }
    public CustomerOrderedState Ordered { get { return ordered; } }
    public CustomerCheckingoutState Checkingout { get { return checkingout; } }
    public CustomerLeavedState Leaved { get { return leaved; } }

}

public class CustomerCheckingoutState : CustomerBarState
{
    public override void OnEnter(Customer customer)
    {
        var score = LevelManager.Instance.GetGameBehaviour().OnCheckout(customer);
        // The coin buff is applied first, then the double-coins prop doubles the result; for
        // example, a buffed value of 12 becomes 24.
        var buff = LevelBuffManager.Instance.GetCoinBuffedValue(score);
        if (Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseDoubleCoins)
        {
            buff *= 2;
        }

        // A Happy customer drops to Smile at checkout, and the emotion display is refreshed.
        if (customer.stage == PatienceStage.Happy)
        {
            customer.stage = PatienceStage.Smile;
            customer.OnEmotionChanged(false);
        }

        LevelResult levelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
        CustomerBill bill = null;
        // In coin mode the payout is shown on a bill; in every other mode it is added straight to
        // the level result.
        if (levelResult.Goal == GoalMode.Coin)
        {
            bill = new CustomerBill(levelResult.Goal, customer.dineArea, customer.dineArea.DinePos);
            bill.ShowPayFrame(customer, buff);
        }
        else
        {
            levelResult.Coin += buff;
        }
        // In like mode, a liked customer with nothing left on order gets a bill that shows a
        // single like.
        if (levelResult.Goal == GoalMode.Like && customer.IsLike && customer.IsOrderEmpty())
        {
            //ADD score to show flying number
            bill = new CustomerBill(levelResult.Goal, customer.dineArea, customer.dineArea.DinePos);
            bill.ShowPayFrame(customer, 1);
        }

        // With a bill, the level manager takes it over; without one, the dine area is freed at
        // once.
        if (bill != null)
        {
            LevelManager.Instance.AddCustomerBill(bill);
        }
        else
        {
            if(customer.dineArea != null)
            {
                customer.dineArea.Leave();
            }
        }

        // and then leave
        customer.ChangeState(CustomerBarStateFactory.Instance.Leaved);

        // Counts every checked-out customer, including those who got no bill.
        ++LevelManager.Instance.ServiceCunstomerCount;

        if (customer.IsVipServed)
        {
            var gameBehaviour = LevelManager.Instance.GetGameBehaviour();
            if (gameBehaviour != null)
            {
                gameBehaviour.GetLevelResult().IsVipServed = true;
            }
        }
    }

    public override void OnExit(Customer customer)
    {
    }

    public override void OnServed(Customer customer, Waiter waiter)
    {

    }

    public override bool IsCheckedout()
    {
        return false;
    }

    /// <summary>
    /// Clicking the avatar of a customer who is checking out queues another serve task.
    /// </summary>
    public override void OnAvatarClicked(Customer customer)
    {
        CreateTask(customer);
    }
}

public class CustomerLeavedState : CustomerBarState
{
    public override void OnEnter(Customer customer)
    {
        customer.HideOrderFrame();
    }
}
