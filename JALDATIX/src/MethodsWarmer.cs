/*
 * A warmer that holds one food on hang node 0 and swaps it with the waiter on each BeginCook. The
 * food returned by the waiter's TakeWarmerFood becomes the held food and is mounted in place of
 * the old one. A food that was just put in cannot be swapped yet. HaveOutput reflects whether a
 * food is held, and Reset drops it.
 */
using QUARINIX;
using UnityEngine;

public class MethodsWarmer : MethodsProto
{
    public Food WarmerFood;
    public MethodsWarmer(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        if (WarmerFood != null && WarmerFood.IsJustPutInWarm())
        {
            return false;
        }
        // The currently held food is passed to the waiter's TakeWarmerFood, and its result is
        // kept.
        WarmerFood = executer.TakeWarmerFood(WarmerFood);
        var mountNode = content.GetFoodHangNode(0);
        if(mountNode == null)
        {
            Debug.LogErrorFormat("Warmer did not have a food mount.");
            return false;
        }
        mountNode.RemoveFood(false);
        if (WarmerFood != null)
        {
            mountNode.AddFood(WarmerFood);
            FoodGroup foodGroup = mountNode.GetComponentInChildren<FoodGroup>();
            if(foodGroup)
                foodGroup.SetWarmerFood();
            // Draws the held food at the content's sort order.
            WarmerFood.SortedOrder = content.SortedOrder;
        }

        if (LevelManager.Instance.IsInGuide())
        {
            if (LevelManager.m_LevelId == 1021)
            {
                // In one guide level, logs a take or a place depending on whether a food is now
                // held.
                if (WarmerFood == null)
                {
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondWarmerTake, true);
                }
                else
                {
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondWarmerClick, true);
                }
            }
        }
            

        EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();

        return true;
    }

    public override void OnCooking(float dt)
    {

    }

    public override void OnBurning(float dt)
    {

    }

    public override void CookingDone()
    {

    }

    public override void TakeOutput(Waiter executer)
    {

    }

    public override bool HaveOutput()
    {
        return WarmerFood != null;
    }

    public override void Reset()
    {
        WarmerFood = null;
        base.Reset();
    }
}
