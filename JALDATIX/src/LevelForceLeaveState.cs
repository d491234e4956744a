/*
 * Sends every customer away on entry, then checks each frame and moves to LevelCheckoutState once
 * all have left.
 */
using UnityEngine;

public class LevelForceLeaveState : LevelState
{
    public LevelForceLeaveState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        levelMan.GetGameBehaviour().ForceAllCustomerLeave();
    }

    public override void OnExit()
    {
    }

    public override void OnExecute(float dt)
    {
        if (levelMan.GetGameBehaviour().IsAllCustomerLeaved())
        {
            levelMan.ChangeState(new LevelCheckoutState(levelMan));
        }
    }
}
