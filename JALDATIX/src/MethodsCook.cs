/*
 * A method that starts cooking only when every required input is present. When cooking ends, it
 * first offers the batch to the next method in the chain, if there is one. If that offer finds no
 * taker the cooker resets; otherwise it shows done with canOutputCount outputs. Taking output
 * removes the whole batch at once and queues a reset once nothing is left.
 */
using QUARINIX;
using static Constants;

/// <summary>
/// 煎锅.
/// </summary>
public class MethodsCook : MethodsProto
{
    public MethodsCook(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool CanStart(Waiter executer, Food food)
    {
        if (GetCurrentStateType() == MethodStateType.Cooking)
        {
            return false;
        }

        if (executer != null)
        {
            CanWaiterAddFood(executer, food);
        }

        if (CheckInputComplete()) {
            return true;
        }

        return false;
    }
    
    public override void OnCookStart() {
        AddCookFoodPrefab();
        
        content.StartWork();
    }

    public override void OnCooking(float dt) {
        
    }

    public override void CookingDone()
    {
        // CheckNextMethods is true when there is no next method or some area took the batch. Only
        // then does the cooker show done; otherwise it resets.
        if (CheckNextMethods())
        {
            content.StartCookDone();
            AddOutput(canOutputCount);
        }
        else
        {
            Reset();
        }
    }

    public override void OnBurning(float dt) {
        
    }

    public override void OnBurnDone() {
        content.StartBurn();
    }

    public override void TakeOutput(Waiter executer)
    {
        // Subtracts the whole batch, for example both outputs when canOutputCount is 2, though the
        // base call hands the waiter a single Food.
        MinusOutput(canOutputCount);

        base.TakeOutput(executer);

        if (!HaveOutput())
        {
            ResetState();
        }
        // In guide mode, two specific levels log a tutorial step when the output is taken.
        if (LevelManager.Instance.IsInGuide())
        {
            if (LevelManager.m_LevelId == 1011)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstClickChip, true);
            }
                
            else if (LevelManager.m_LevelId == 1021)
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondClickChip, true);
        }
        
    }
}
