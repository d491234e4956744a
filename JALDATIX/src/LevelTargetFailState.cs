/*
 * On entry, play is paused, music and effects give way to a lose loop, and the guide and gestures
 * are turned off. MaskTarget then picks a screen point from the level result's target kind, and
 * ShowMask highlights it. When the mask finishes, OnEffectEnded either opens the retry popup or
 * changes to celebration. Target kinds with no point skip the mask and call OnEffectEnded at once.
 * OnExit reads NeedTryAgain again, so the same flag chooses the popup and decides whether
 * customers are forced out.
 */
using UnityEngine;

/// <summary>
/// Pauses play, highlights what broke the target, then offers a retry or ends the level.
/// </summary>
public class LevelTargetFailState : LevelState
{
    public LevelTargetFailState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        Debug.Log("PauseGame LevelTargetFailState");
        levelMan.PauseGame();
        // When MaskTarget takes its last branch, OnEffectEnded runs synchronously, so a state
        // change can be requested before the sound, guide and gesture lines below execute.
        MaskTarget();

        SingletonPersistent<SoundManager>.Instance.StopMusic();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLoseCircle);
        levelMan.AbortGuide();
        levelMan.GestureEnable = false;
    }

    /// <summary>
    /// If no retry is pending, the game is resumed only to send every customer away.
    /// </summary>
    public override void OnExit()
    {
        if (!levelMan.GetGameBehaviour().GetLevelResult().NeedTryAgain)
        {
            levelMan.ResumeGame();
            GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();
            Debug.Log("TimeLinePause LevelTargetFailState");
            gameBehaviour.OnGameTimeLinePause();
            gameBehaviour.OnGameCustomerPause(false);
            gameBehaviour.ForceAllCustomerLeave();
        }
    }

    public void OnEffectEnded()
    {
        // The retry popup is offered only while the target is broken and the Timeout prop is
        // valid; otherwise the level goes to celebration.
        if (levelMan.GetGameBehaviour().GetLevelResult().NeedTryAgain && GameUtils.IsPropsValid(PropsID.TryAgain))
        {
            Singleton<UIManager>.Instance.OpenPopWindow<UIPopWindow>("Level/Prefabs/more_quest");
            // No state change is made here, so this state stays current while the popup is open.
            return;
        }

        levelMan.ChangeState(new LevelCelebrateState(levelMan));
    }

    void MaskTarget()
    {
        LevelResult lr = levelMan.GetGameBehaviour().GetLevelResult();
        // Target kinds are matched by comparing the enum name with the table's string; a NoBurn
        // target centres the mask on the burned content.
        if (lr.Target.levelTarget == EnumLevelTarget.NoBurn.ToString())
        {
            Content content = lr.BurnContent;
            ShowMask(content.transform.position, lr.Target);
        }
        else if (lr.Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
        {
            Content content = levelMan.GetMap().FindGarbage();
            ShowMask(content.transform.position, lr.Target);
        }
        else if (lr.Target.levelTarget == EnumLevelTarget.AllHappy.ToString())
        {
            ShowMask(lr.UnHappyCustomer.GetOrderFramePosition(), lr.Target);
        }
        else
        {
            OnEffectEnded();
        }
    }

    void ShowMask(Vector2 center, TableLevelTarget target)
    {
        Debug.Log("LevelTargetFailState: step 1...");
        Singleton<UIManager>.Instance.OpenTopWindow("Story/Prefabs/TargetMask", (obj) =>
        {
            Debug.Log("LevelTargetFailState: step 2...");
            TargetMask mask = obj.GetComponent<TargetMask>();
            // Radius and duration come from the target row, and the description is looked up by
            // key with an empty default.
            mask.ChangeTarget(center,
                target.guideRadius,
                 Singleton<LanguageManager>.Instance.GetStringByKey(target.guideDesc, ""),
                 target.guideDuration,
                 levelMan, () =>
             {
                 Debug.Log("LevelTargetFailState: step 3...");
                 mask.DestroySelf();
                 mask = null;

                 Debug.Log("LevelTargetFailState: step 4...");
                 OnEffectEnded();
             });
        });
    }
}
