/// <summary>
/// Resumes play after a broken level target. It restarts music, gestures and the game, plays target
/// animation 0 and clears the target counters. It then resets the burnt content's cooking method
/// for NoBurn, or calls PatientFullByTryAgain for AllHappy. OnExecute and OnExit come from
/// LevelRunningState.
/// </summary>
public class LevelTryAgainState : LevelRunningState
{
    public LevelTryAgainState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        levelMan.PlayBackgroundMusic();

        levelMan.GestureEnable = true;
        levelMan.ResumeGame();

        levelMan.GetGameBehaviour().PlayTargetAnimation(0);
        LevelResult lr = levelMan.GetGameBehaviour().GetLevelResult();
        lr.ResetTarget();
        if (lr.Target.levelTarget == EnumLevelTarget.NoBurn.ToString())
        {
            Content content = lr.BurnContent;
            if (content.currentMethod != null)
            {
                content.currentMethod.ResetState(false);
            }
        }
        else if (lr.Target.levelTarget == EnumLevelTarget.AllHappy.ToString())
        {
            levelMan.GetGameBehaviour().GetCustomerManager().PatientFullByTryAgain();
        }
    }
}
