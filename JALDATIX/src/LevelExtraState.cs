/// <summary>
/// Resumes play for an extra round: it restarts music, starts the extra customers, hides the closed
/// flag, re-enables gestures and resumes. Unlike the base class it skips OnGameStart and
/// StartGuide, while the per-frame checks are inherited.
/// </summary>
public class LevelExtraState : LevelRunningState
{
    public LevelExtraState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        levelMan.PlayBackgroundMusic();
        GameBehaviour gameBehaviour = levelMan.GetGameBehaviour();
        gameBehaviour.GetCustomerManager().StartExtra();
        gameBehaviour.GetLevelHeadLeftController().HideClosedFlag();
        levelMan.GestureEnable = true;
        levelMan.ResumeGame();
    }
}
