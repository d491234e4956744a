/*
 * Plays the win or lose celebration at the end of a level, then moves to LevelSettlementState.
 * OnEnter clears the waiter, queues a CelebrateTask whose began and ended callbacks point back
 * here, and replaces the music with a win or lose effect. After the began callback, OnExecute
 * counts time up to period. The timeout and the ended callback both call OnFin, and the finished
 * flag lets only the first of them change state.
 */
using UnityEngine;

public class LevelCelebrateState : LevelState
{
    float time = 0;
    bool celebrating = false;
    bool finished = false;
    /// <summary>
    /// If the ended callback does not come, the state still leaves 5.5 s after the celebration
    /// began.
    /// </summary>
    readonly float period = 5.5f;
    public LevelCelebrateState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        Waiter waiter = levelMan.GetWaiter();
        waiter.Clean();
        var isSuccess = levelMan.GetGameBehaviour().GetLevelResult().IsSuccess;
        CelebrateTask task = new CelebrateTask(waiter, isSuccess);
        task.onCelebrateBegan = OnWaiterCelebrateBegan;
        task.onCelebrateEnded = OnWaiterCelebrateEnded;
        waiter.AddTask(task);

        SingletonPersistent<SoundManager>.Instance.StopMusic();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        if (levelMan.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameWin);
        }
        else
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLose);
        }
    }

    public override void OnExecute(float dt)
    {
        if (celebrating)
        {
            time += dt;
            if (time >= period)
            {
                celebrating = false;
                OnFin();
            }
        }
    }

    public void OnWaiterCelebrateEnded()
    {
        OnFin();
    }

    public void OnWaiterCelebrateBegan()
    {
        celebrating = true;
        time = 0;
    }

    void OnFin()
    {
        if (finished)
        {
            return;
        }
        finished = true;
        levelMan.ChangeState(new LevelSettlementState(levelMan));
    }
}
