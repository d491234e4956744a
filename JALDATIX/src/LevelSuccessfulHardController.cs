/*
 * Extends the level-success screen for hard levels: after the combo coins, or right away when
 * there are none, it opens a reward box through the animator. Continue and close stay blocked
 * until ShowHardRewardDlg has shown the hard-level reward.
 */
using JALDATIX;

public class LevelSuccessfulHardController : LevelSuccessfulController
{
    bool _hardRewardShown;

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);
        // Resetting the flag on every open blocks closing until the reward dialog runs again.
        _hardRewardShown = false;
    }

    public override void ShowComboOver()
    {
        // This checks the raw ComboCoin rather than the base class's debuging override. With a
        // combo, the box opens after the count-up through CoinTextUpdateOver.
        if (_levelResult.ComboCoin > 0)
        {
            base.ShowComboOver();
        }
        else
        {
            ShowHardRewardAnim();
        }
    }

    protected override void CoinTextUpdateOver()
    {
        base.CoinTextUpdateOver();
        ShowHardRewardAnim();
    }

    public override void ShowHardRewardAnim()
    {
        m_Animator.SetTrigger("open_box");
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_HardBox);
    }

    public override void ShowHardRewardDlg()
    {
        // Shows the rewardHard items of the level's table row, looked up by the cached map and
        // stage ids.
        GameUtils.ShowReward(Singleton<MainDataManager>.Instance.GetMapDataById(_levelResult.MapId).GetTableLevelByStageId(_levelResult.LevelId).rewardHard, ItemChangeName.HARD_REWARD, null, null);
        _hardRewardShown = true;
    }

    public override void OnContinue()
    {
        if (!_hardRewardShown)
        {
            return;
        }
        base.OnContinue();
    }

    protected override void OnBtnClose()
    {
        if (!_hardRewardShown)
        {
            return;
        }
        base.OnBtnClose();
    }
}
