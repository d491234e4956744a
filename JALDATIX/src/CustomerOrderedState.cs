using System.Collections.Generic;

/// <summary>
/// Serving matches each unburnt dish the waiter holds against the order, by food id (a hungry
/// customer takes any dish for its next line). Matched dishes leave the waiter's hands and the
/// order; their prices add to the customer's bill (foodPrice, paid at checkout), the served count
/// feeds the combo and the level's statistics, and in a dish-goal level the dishes fly to the goal.
/// </summary>
public class CustomerOrderedState : CustomerBarState
{
    public override void OnEnter(Customer customer)
    {
        customer.ShowOrderFrame();
    }

    public override void OnAvatarClicked(Customer customer)
    {
        CreateTask(customer);
    }

    public override void OnServed(Customer customer, Waiter waiter)
    {
        if (waiter == null || customer.IsOrderEmpty())
        {
            return;
        }

        List<Food> served = new List<Food>();
        int price = 0;
        for (int i = 0; i < waiter.foodList.Count && !customer.IsOrderEmpty(); i++)
        {
            Food food = waiter.foodList[i];
            if (food == null || food.data == null || food.Scorched)
            {
                continue;
            }
            int index = customer.orders.FindIndex(order => order.data != null && order.data.id == food.data.id);
            if (index < 0 && customer.IsHungry && food.IsDish)
            {
                index = 0;
            }
            if (index < 0)
            {
                continue;
            }
            // RemoveAt keeps the remaining lines in their order, which the order bubble relies on.
            customer.orders.RemoveAt(index);
            served.Add(food);
            price += food.GetScore();
        }
        if (served.Count == 0)
        {
            return;
        }

        customer.foodPrice += price;
        waiter.RemoveFoodList(served);
        customer.OnOrderChanged();

        LevelManager levelMan = LevelManager.Instance;
        levelMan.StatisticData.complete_food_count += served.Count;
        levelMan.CalculateCombo(served.Count, customer);

        LevelResult result = levelMan.GetGameBehaviour().GetLevelResult();
        if (result.Goal == GoalMode.Dish)
        {
            int dinePos = customer.dineArea != null ? customer.dineArea.DinePos : -1;
            CustomerBill bill = new CustomerBill(GoalMode.Dish, null, dinePos);
            // Listed before it is shown: the bill removes itself once its dishes reach the goal.
            levelMan.AddCustomerBill(bill);
            bill.ShowPayFrame(customer, served.Count, customer.GetOrderFramePosition());
        }
    }
}
