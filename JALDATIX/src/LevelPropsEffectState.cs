/*
 * Plays the animation for the props used in this level and moves to LevelRunningState when it
 * finishes.
 */
using UnityEngine;

public class LevelPropsEffectState : LevelState
{
    public LevelPropsEffectState(LevelManager levelMan) : base(levelMan)
    {
    }

    public override void OnEnter()
    {
        PlayEffect();
    }
    
    public void OnEffectEnded()
    {
        // The callback may arrive after another state has taken over; ignoring it then keeps a
        // late animation from forcing the running state.
        if (levelMan == null || levelMan.GetGameState() != this)
        {
            return;
        }
        
        levelMan.ChangeState(new LevelRunningState(levelMan));
    }

    private void PlayEffect()
    {
        BackgroundDataManager.LevelPropsInfo info = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo();
        levelMan.ShowUsingPropsAnim(info.FastFeetValue > 0, info.InstanceValue > 0, info.UseDoubleCoins, info.UseSuperCooker, OnEffectEnded);
    } 
}
