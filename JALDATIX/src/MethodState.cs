/*
 * Per-step behaviour of a method's state machine. MethodsProto makes one of these objects per
 * step, calls OnEnter when it becomes current, OnExecute on each Update with the frame time, and
 * OnExit when it is replaced or reset. Idle and Prepare wait for inputs, Cooking counts
 * ElapsedTime up to CookTime, Done counts it again up to BurnTime, and Burn records the loss.
 */
using QUARINIX;
using UnityEngine;

//idle
public class MethodIdleState : MethodState
{
    /// <summary>
    /// Restarts the shared timer and hides the bar. The guide highlight turns on only when
    /// GuideFood is a positive id that this method takes as input.
    /// </summary>
    public override void OnEnter(MethodsProto mt)
    {
        mt.ElapsedTime = 0;
        mt.content.ProgressActive = false;

        currentStateType = MethodStateType.Idle;

        if (mt.content)
        {
            int id = mt.content.GuideFood;
            if ((id > 0 && mt.IsInputContains(id)))
            {
                mt.content.IsGuide = true;
            }
            else
            {
                mt.content.IsGuide = false;
            }
        }
    }

    public override void OnExit(MethodsProto mt)
    {
        // Leaving idle also asks the content to remove the food it shows; leaving prepare does
        // not.
        mt.content.IsGuide = false;
        mt.content.RemoveAllFood();
    }

    public override void OnExecute(MethodsProto mt, float dt)
    {

    }
}

//manual input
public class MethodPrepareState : MethodState
{
    /// <summary>
    /// Only Cook methods with two or more inputs have this step in their list.
    /// </summary>
    public override void OnEnter(MethodsProto mt)
    {
        currentStateType = MethodStateType.Prepare;

        if (mt.content)
        {
            int id = mt.content.GuideFood;
            if ((id > 0 && mt.IsInputContains(id)))
            {
                mt.content.IsGuide = true;
            }
            else
            {
                mt.content.IsGuide = false;
            }
        }
    }

    public override void OnExit(MethodsProto mt)
    {
        mt.content.IsGuide = false;
    }

    public override void OnExecute(MethodsProto mt, float dt)
    {

    }
}

//作菜
public class MethodCookingState : MethodState
{

    public override void OnEnter(MethodsProto mt)
    {
        currentStateType = MethodStateType.Cooking;

        mt.content.ProgressActive = true;

        mt.OnCookStart();

        var TunerConfig = Singleton<BaseTunerManager>.Instance.TunerConfig;
        if (TunerConfig.FoodCookingQuickly)
        {
            // Integer Random.Range excludes its upper bound, so with CookTime 10 the timer starts
            // at a whole number from 0 to 8.
            mt.ElapsedTime = Random.Range(0, mt.CookTime - 1);
        }
        else
        {
            mt.ElapsedTime = 0;
        }
        // The instant-cook boost cooks this cooker's first dishes at once.
        if (mt.content.InstanceCook > 0)
        {
            mt.content.InstanceCook--;
            mt.ElapsedTime = mt.CookTime;
        }
    }

    public override void OnExit(MethodsProto mt)
    {

    }

    public override void OnExecute(MethodsProto mt, float dt)
    {
        // The bar shows progress before this frame's dt is added, so ElapsedTime 5 of CookTime 10
        // reads 50. With CookTime 0 this block is skipped and cooking ends on the first execute.
        if (mt.ElapsedTime < mt.CookTime)
        {
            mt.content.UpdateRadio((mt.ElapsedTime / mt.CookTime) * 100f);
            mt.ElapsedTime += dt;
            mt.OnCooking(dt);
        }
        if (mt.ElapsedTime >= mt.CookTime)
        {
            mt.content.ProgressActive = false;
            // Done follows; with a burn time it counts down to Burn.
            mt.CookingDone();
            // This only queues the next state; the switch happens on the method's next Update.
            mt.ChangeToNextState();
            if (mt.BurnTime <= 0)
            {
                if (mt.content != null)
                {
                    mt.content.OnBurnEnd();
                }
            }
        }


    }
}

 //最后完成
public class MethodDoneState : MethodState
{

    public override void OnEnter(MethodsProto mt)
    {
        mt.content.ProgressActive = false;

        currentStateType = MethodStateType.Done;

        if (mt.BurnTime > 0 && !mt.content.IsSuperState)
        {
            // The dish waits its burn time under a red bar.
            mt.ElapsedTime = 0;
            mt.content.IsProgressRed = true;
            mt.content.ProgressActive = true;
        }
    }

    public override void OnExit(MethodsProto mt)
    {
        mt.content.OnBurnEnd();
    }

    public override void OnExecute(MethodsProto mt, float dt)
    {
        // With no burn time, or in super state, Done never advances by itself and the dish waits
        // to be taken.
        if (mt.BurnTime > 0 && !mt.content.IsSuperState)
        {
            mt.content.UpdateRadio((mt.ElapsedTime / mt.BurnTime) * 100f);
            mt.ElapsedTime += dt;
            mt.OnBurning(dt);
            if (mt.ElapsedTime >= mt.BurnTime)
            {
                // Moves to Burn where the list has it; when the index runs past the end of the
                // list, the method resets instead.
                mt.ChangeToNextState();
            }
        }
    }
}

//烧焦
 public class MethodBurnState : MethodState
{
    public override void OnEnter(MethodsProto mt)
    {
        mt.content.ProgressActive = false;

        currentStateType = MethodStateType.Burn;
        
        mt.OnBurnDone();
    
        // Burn has no timer, so these counts and the event fire once, on entry.
        LevelManager.Instance.GetGameBehaviour().GetLevelResult().BurnFoodCount++;
        LevelManager.Instance.GetGameBehaviour().GetLevelResult().BurnContent = mt.content;
        LevelManager.Instance.StatisticData.burned_food_count++;

        EventManager.Instance.Trigger<FoodBurnEvent>().Data(mt.content,mt.OutputId).Trigger();
    }

    public override void OnExit(MethodsProto mt)
    {
        
    }

    public override void OnExecute(MethodsProto mt, float dt)
    {
       
    }
}
