/*
 * Decides, once play has ended, whether to offer an extra round or send the customers away.
 * OnEnter pauses the timeline and customers, disables gestures and aborts the guide. The game is
 * paused and the more_quest window opened only when three things hold: a time or customer limit
 * applies, the matching prop is valid, and the estimated final score still misses the goal.
 * Otherwise it moves to LevelForceLeaveState.
 */
using DG.Tweening;
using UnityEngine;

public class LevelCheckExtraState : LevelState
{
    public LevelCheckExtraState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();
        gameBehaviour.OnGameTimeLinePause();
        gameBehaviour.OnGameCustomerPause(false);
        levelMan.GestureEnable = false;
        levelMan.AbortGuide();
        
        bool level_start_support = false;
        var result = levelMan.GetGameBehaviour().GetLevelResult();
        if ((result.TimeLimit > 0 && GameUtils.IsPropsValid(PropsID.MoreTime)) ||
            (result.CountLimit > 0 && GameUtils.IsPropsValid(PropsID.MoreCustomer)))
        {
            if (result.NeedExtra) //检查是否已经达到通关分数
            {
                level_start_support = false;
                
                //分数估算
                //通关失败处理
                if ((result.Score + gameBehaviour.GetUncheckedScores() + levelMan.EstimateBillScores()) < result.GoalValue)
                    level_start_support = true;
            }
        }

        if (level_start_support)
        {
            levelMan.PauseGame();

            Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>("Level/Prefabs/more_quest", null, null, null, true);
        }
        else
        {
            levelMan.ChangeState(new LevelForceLeaveState(levelMan));
        }
    }

    public override void OnExit()
    {
    }
}
