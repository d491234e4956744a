/*
 * Ends the game on entry, then checks every frame until all customer bills are claimed and moves
 * to LevelCelebrateState.
 */
using UnityEngine;

public class LevelCheckoutState : LevelState
{
    public LevelCheckoutState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        levelMan.GetGameBehaviour().OnGameEnd();
    }

    public override void OnExit()
    {
    }

    public override void OnExecute(float dt)
    {
        if (levelMan.IsAllBillClaimed())
        {
            OnFin();
        }
    }

    void OnFin()
    {
        levelMan.ChangeState(new LevelCelebrateState(levelMan));
    }
}
