/// <summary>
/// Base for level states, holding the shared LevelManager. OnEnter, OnExecute with frame time and
/// OnExit do nothing here, and IsGameRunning is false unless overridden.
/// </summary>
public class LevelState
{
    protected LevelManager levelMan;

    public LevelState(LevelManager levelMan)
    {
        this.levelMan = levelMan;
    }

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnExecute(float dt)
    {
    }
    
    public virtual bool IsGameRunning()
    {
        return false;
    }
}
