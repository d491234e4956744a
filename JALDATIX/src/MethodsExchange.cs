/// <summary>
/// Builds on MethodsCook but hands output straight to a waiter. When CanStart succeeds with a
/// waiter, the output is given to that waiter at once. CookingDone always marks the cooker done and
/// adds canOutputCount outputs without asking a next method, then passes them to m_executer when it
/// is set.
/// </summary>
public class MethodsExchange:MethodsCook
{
    protected Waiter m_executer;

    public MethodsExchange(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool CanStart(Waiter executer, Food food)
    {

        bool res = base.CanStart(executer, food);
        if (res)
        {
            m_executer = executer;

            if (m_executer != null)
            {
                TakeOutput(m_executer);
                m_executer = null;
            }
        }

        return res;
    }

    public override void OnCooking(float dt)
    {

    }

    public override void CookingDone()
    {

        content.StartCookDone();
        AddOutput(canOutputCount);

        if (m_executer!=null)
        {
            TakeOutput(m_executer);
            m_executer = null;
        }
    }

    public override void OnBurning(float dt)
    {

    }

    public override void OnBurnDone()
    {
        content.StartBurn();
    }
}
