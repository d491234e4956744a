/*
 * A method whose HaveOutput is always true, so it never runs dry. Each BeginCook either passes the
 * food on to the next method in the chain, or gives one fresh Food to a waiter with a free slot.
 * It has no cooking of its own and clears the content's current method after each hand-over.
 */
using QUARINIX;

public class MethodsFast : MethodsProto
{
    public MethodsFast(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool BeginCook(Waiter executer, Food food)
    {

        bool start = false;

        // A next method that is not this one takes precedence; the waiter then gets nothing, even
        // with a free slot.
        if (nextId > 0 && nextId != id)
        {
            start = CheckNextMethods();

            if (start)
            {
                content.CookDoneAnimationEnd();

                if (content != null)
                {
                    content.OnTook();
                }
            }
        }
        else
        {
            if (executer != null && executer.HasAvailableFoodPos())
            {
                TakeOutput(executer);
                start = true;
            }
        }

        // Tutorial step logging for two guide levels.
        if (LevelManager.Instance.IsInGuide())
        {
            if (LevelManager.m_LevelId == 1011)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstClickChipRaw, true);
            }
                
            else if (LevelManager.m_LevelId == 1021)
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondClickChipRaw, true);
        }
        if (start)
        {
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
            
        }

        return start;
    }

    public override void CookingDone()
    {
        
    }

    public override void TakeOutput(Waiter executer)
    {
        base.TakeOutput(executer);

        if (content != null)
        {
            content.currentMethod = null;
        }
    }

    public override bool HaveOutput()
    {
        return true;
    }
}
