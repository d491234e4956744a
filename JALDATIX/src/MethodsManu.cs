/// <summary>
/// A method that cooks once every required input is present and then holds canOutputCount outputs.
/// A waiter with a free slot takes the whole batch at once, but receives a Food only when there is
/// no next method. When there is a next method, CookingDone offers the batch to it through
/// CheckNextMethods. The method resets once it is empty.
/// </summary>
public class MethodsManu : MethodsProto
{

    public MethodsManu(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool start = false;

        if (HaveOutput())
        {
            if (executer != null && executer.HasAvailableFoodPos())
            {
                TakeOutput(executer);
                start = true;
            }
        }
        else
        {
            if (CanStart(executer, food))
            {
                start = true;
                ChangeToNextState();
            }
        }
		if (start)
		{
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        }
        return start;
    }

    public override bool CanStart(Waiter executer, Food food)
    {
        if (GetCurrentStateType() == MethodStateType.Cooking)
        {
            return false;
        }

        if (CheckInputComplete() == false)
        {
            return false;
        }

        return true;
    }

    public override void OnCookStart()
    {
        AddCookFoodPrefab();
        content.StartWork();
    }

    public override void OnCooking(float dt)
    {
    }

    public override void CookingDone()
    {
        content.StartCookDone();
        AddOutput(canOutputCount);
        CheckNextMethods();
    }


    public override void OnBurning(float dt)
    {
        
    }

    public override void OnBurnDone()
    {
        content.StartBurn();
    }

    public override void TakeOutput(Waiter executer)
    {
        MinusOutput(canOutputCount);
        if (nextId <= 0)
        {
            base.TakeOutput(executer);
        }
        
        if (!HaveOutput())
        {
            ResetState();
        }
    }
}
