/*
 * A MethodsCook variant. Each food a waiter adds, or one supplied by another method, moves an idle
 * cooker into its next listed step and redraws the input foods, so partial inputs show while they
 * arrive. Starting to cook clears those foods and shows the output one slot past where the base
 * class puts it. Output is taken through MethodsCook's batch removal.
 */
using static Constants;

/// <summary>
/// 平底锅
/// </summary>
public class MethodsCookPanel : MethodsCook
{

    public MethodsCookPanel(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool CanStart(Waiter executer, Food food)
    {
        var currentState = GetCurrentStateType();
        
        if (currentState == MethodStateType.Cooking)
        {
            return false;
        }

        if (executer != null && CanWaiterAddFood(executer, food))
        {
            // The redraw is skipped only when the cooker is already in Prepare with every input
            // present. From Idle it first steps to the next listed step.
            if (currentState != MethodStateType.Prepare || !CheckInputComplete())
            {
                if (currentState == MethodStateType.Idle)
                {
                    ChangeToNextState();
                }
                RefreshInputFoodPrefab(methodsData.inputs);
            }
            
            return true;
        }
        
        return false;
    }

    public override bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        var start = base.StartFromMethod(inputId, inputCount, out useCount);
        if (start)
        {
            var currentState = GetCurrentStateType();
            if (currentState != MethodStateType.Prepare || !CheckInputComplete())
            {
                if (currentState == MethodStateType.Idle)
                {
                    ChangeToNextState();
                }
                RefreshInputFoodPrefab(methodsData.inputs);
            }
        }

        return start;
    }

    public override void OnCookStart()
    {
        content.RemoveAllFood();
        
        AddCookFoodPrefab();
        
        content.StartWork();
    }

    public override void OnCookPrepare()
    {
    }

    public override void TakeOutput(Waiter executer)
    {
        // MethodsCook.TakeOutput already subtracts the batch and may queue the reset. Calling
        // ResetState again only sets the same deferred flag.
        base.TakeOutput(executer);

        if (!HaveOutput())
        {
            ResetState();
        }
    }

    protected override void AddCookFoodPrefab()
    {
        if (content == null || methodsData == null)
        {
            return;
        }

        if (!IsAlwaysShowOutput)
        {
            if (methodsData.inputs == null || methodsData.inputs.Length == 0)
            {
                return;
            }

            // Uses index inputs.Length rather than the base's Length - 1, so with 2 inputs it uses
            // node 2 where the base uses node 1.
            var hangNode = content.GetFoodHangNode(methodsData.inputs.Length);
            if (hangNode != null)
            {
                hangNode.AddFood(OutputId);
            }
        }
    }
}
