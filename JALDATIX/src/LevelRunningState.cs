/*
 * Main play loop. OnEnter starts the game, enables gestures and starts the guide. OnExecute
 * advances content, grows the combo timer and updates the head UI, then changes state when the
 * level target is broken or the game ends. OnExit has the head controller add the delayed combo
 * coins at level end.
 */
using UnityEngine;

public class LevelRunningState : LevelState
{
    public LevelRunningState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();

        if (gameBehaviour != null)
        {
            gameBehaviour.OnGameStart();
        }
        levelMan.GestureEnable = true;

        levelMan.StartGuide();
    }

    public override void OnExecute(float dt)
    {
        levelMan.ContentUpdate(dt);
        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();

        if (gameBehaviour != null)
        {
            // The timer grows only while a combo exists and combos are not stopped.
            if (!levelMan.stopCombo && levelMan.combo != null)
            {
                levelMan.comboTime += dt;
            }

            LevelHeadLeftController headLeftController = gameBehaviour.GetLevelHeadLeftController();
            headLeftController.UpdateUI();

            if (!levelMan.stopCombo)
            {
                headLeftController.ComboTick(levelMan.comboTime);
            }

            // The target check runs first, so a broken target goes to LevelTargetFailState even
            // when the game has also ended; return stops the frame after a state change.
            if (gameBehaviour.GetLevelResult().CheckGameTargetFalse())
            {
                levelMan.ChangeState(new LevelTargetFailState(levelMan));
                return;
            }

            if (gameBehaviour.CheckGameEnd())
            {
                levelMan.ChangeState(new LevelCheckExtraState(levelMan));
                return;
            }
        }
    }

    public override void OnExit()
    {
        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();

        if (gameBehaviour != null)
        {
            gameBehaviour.GetLevelHeadLeftController().AddDelayComboCoinWhenLevelEnd();
        }
    }

    public override bool IsGameRunning()
    {
        return true;
    }
}
