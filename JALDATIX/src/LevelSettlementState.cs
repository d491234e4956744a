/*
 * Shows the final result. OnEnter shows the UI mask, aborts all customer bills and hides the
 * header. It then opens the success or failure window chosen by IsSuccess and the bonus flag, and
 * cleans the RobotManager.
 */
using JALDATIX.Robot;
using UnityEngine;

public class LevelSettlementState : LevelState
{
    public LevelSettlementState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        UIRoot.Instance.ShowMask();
        levelMan.AbortAllCustomerBill();

        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.HideHeaderUI();
        }

        // Expects a table row for the current level, since IsHard is called on it directly.
        TableLevel tableLevel = LevelManager.Instance.CurrentWorlMap.GetTableLevelByStageId(LevelManager.m_LevelId);
        bool isHardLevel = tableLevel.IsHard();
        if (levelMan.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            string win = Singleton<BackgroundDataManager>.Instance.IsBonusLevel
                ? "Level/Prefabs/level_successful_bonus"
                : isHardLevel 
                    ? "Level/Prefabs/level_successful"
                    : "Level/Prefabs/level_successful";
            Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>(win);
        }
        else
        {
            string fail = isHardLevel && !Singleton<BackgroundDataManager>.Instance.IsBonusLevel
                ? "Level/Prefabs/level_fail"
                : "Level/Prefabs/level_fail";
            Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>(fail);
        }

        SingletonPersistent<RobotManager>.Instance.Clean();
    }
}
