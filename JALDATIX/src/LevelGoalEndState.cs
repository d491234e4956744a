/*
 * Marks the end of play by showing the goal window in its ShowComplete mode and playing a
 * pre-result win or lose sound. The prefab is goal_bonus for bonus levels and goal otherwise, and
 * the window opens inside the GetLevelUI callback. Music and effects are stopped before the sound
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.LevelLogic.UI.LevelGoal;

public class LevelGoalEndState : LevelState
{
    public LevelGoalEndState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        var worlMapRes = levelMan.CurrentWorlMap;
        TableLevel tableLevel = worlMapRes.GetTableLevelByStageId(LevelManager.m_LevelId);
        bool isHardLevel = tableLevel.IsHard();

        string goalPrefab =  Singleton<BackgroundDataManager>.Instance.IsBonusLevel
                        ? "Level/Prefabs/goal_bonus"
                        : isHardLevel 
                        ? "Level/Prefabs/goal" 
                        : "Level/Prefabs/goal";
        LevelManager.Instance.levelPreLoader.GetLevelUI(goalPrefab, (GameObject goal) =>
        {
            Singleton<UIManager>.Instance.OpenPopWindow(goal, LevelGoalController.GoalType.ShowComplete);
        });
        // Only a failed level pauses the timeline, customers and customer AI; on success this
        // state leaves them as they are.
        if (!levelMan.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();
            gameBehaviour.OnGameTimeLinePause();
            gameBehaviour.OnGameCustomerPause(true);
            gameBehaviour.OnGameCustomerAIPause();
        }

        SingletonPersistent<SoundManager>.Instance.StopMusic();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();

        if (levelMan.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameWinPre);
        }
        else
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLosePre);
        }
    }
}
