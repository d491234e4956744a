/*
 * An automatic method built on MethodsProto. When cooking finishes it fills its whole output count
 * at once, and waiters take one unit per BeginCook. When the output is empty it hides the count
 * and resets its state.
 */
using UnityEngine;

public class MethodsAuto : MethodsProto
{
    public MethodsAuto(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
        // Registers itself as the content's current method as soon as it is built.
        ct.currentMethod = this;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool hasCookDone = false;
        // Refuses when nextId is set and differs from id.
        if(nextId > 0 && nextId != id)
        {
            return hasCookDone;
        }
        // A waiter needs a free food slot to take a unit; after the last unit is taken, the count
        // is hidden and the state reset.
        if(HaveOutput() && executer != null && executer.HasAvailableFoodPos())
        {
            hasCookDone = true;
            TakeOutput(executer);
            if(!HaveOutput())
            {
                content.HideFoodsNumber();
                ResetState();
            }
        }
        if(hasCookDone)
        {
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        }
        return hasCookDone;
    }

    public override bool IsAutoStart()
    {
        return true;
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    public override void OnCookStart()
    {
        AddCookedFoodPrefab();
        content.StartWork();
    }

    public override void OnCooking(float dt)
    {
    }

    public override void CookingDone()
    {
        // Runs only while no output is held, so a repeated CookingDone call does not add output
        // twice.
        if(HaveOutput() == false)
        {
            content.StartCookDone();
            AddOutput(canOutputCount);
            // The count badge appears only for methods that produce more than one unit.
            if(canOutputCount > 1)
            {
                content.ShowFoodsNumber(this.OutputCount);
            }

            CheckNextMethods();
        }
    }

    public override void TakeOutput(Waiter executer)
    {
        if(executer != null && executer.HasAvailableFoodPos())
        {
            // One unit is removed before base TakeOutput hands the food over.
            MinusOutput(1);
            if(canOutputCount > 1)
            {
                content.ShowFoodsNumber(this.OutputCount);
            }

            base.TakeOutput(executer);
        }
    }
}
