/*
 * Popup that lets the player claim referral rewards one stage at a time. It works on the
 * activity's own reward list, sorted by stageId on first open, and shows the entry count and
 * reward total of the lowest stage. A successful claim removes that stage's entries from the list
 * before the reward popup appears. When entries remain, the reward popup's callback is Show rather
 * than Close, and the list then starts with the next stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReferralGetStageRewardController : UIPopWindow
{
    public Text contentText;
    public Text rewardNumText;
    
    private int _showingStageId = -1;
    private ActivityReferral _activity;
    private List<ReferralRewardData> _rewardDatas;
    /// <summary>
    /// InitRewards runs once per window instance, so later openings keep working on the same list
    /// reference.
    /// </summary>
    private bool _inited = false;
    
    private ActivityReferral.StageRewardData _stageRewardData;
    private int _gemNum;
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        if (!_inited)
        {
            InitRewards();
        }
        ShowReward();
    }

    private void InitRewards()
    {
        _activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Referral) as ActivityReferral;
        if (_activity != null)
        {
            // This is the activity's list object, not a copy, so the sort here and the removals
            // after a claim also change ActivityReferral.RewardDatas.
            _rewardDatas = _activity.RewardDatas;
            if (_rewardDatas != null && _rewardDatas.Count > 0)
            {
                _rewardDatas.Sort(Comparison);
            }
        }

        _inited = true;
    }

    /// <summary>
    /// Orders entries by ascending stageId; entries with equal ids may end up in any order, which
    /// does not matter because they are grouped only by id.
    /// </summary>
    private int Comparison(ReferralRewardData data1, ReferralRewardData data2)
    {
        if (data1.stageId < data2.stageId)
            return -1;
        if (data1.stageId == data2.stageId)
            return 0;
        return 1;
    }

    private void ShowReward()
    {
        _showingStageId = -1;

        // Example: sorted stageIds [3, 3, 5] set the shown stage to 3 and num to 2; an empty list
        // leaves the stage at -1.
        var num = 0;
        foreach (var rewardData in _rewardDatas)
        {
            if (_showingStageId == -1)
                _showingStageId = rewardData.stageId;
            if (_showingStageId == rewardData.stageId)
                num++;
        }

        _stageRewardData = _activity.GetStageRewardDataByStageId(_showingStageId);
        var levelData = Singleton<MainDataManager>.Instance.GetLevelDataById(_stageRewardData.levelId);
        if (levelData == null)
            return;
        var table = levelData.GetStage(_stageRewardData.levelId);
        if (table == null)
            return;
        contentText.text = string.Format(
            Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_invitefriend_thank, null), num, table.display);
        var reward = TableManager.GetRewardByID(_stageRewardData.rewardId);
        // Example: a num of 2 with a first-reward RandomValue of 50 gives 100, which is shown as
        // x100 and sent as rewardGems.
        _gemNum = num * reward.rewards[0].RandomValue;
        if (reward != null)
            rewardNumText.text = "x" + _gemNum;
    }

    public void OnClaim()
    {
        // When this check fails, the window closes without sending a claim.
        if (!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, true))
        {
            Close();
            return;
        }
        

        // The -1 left by an empty list fails this test, so nothing is sent.
        if (_showingStageId > 0)
        {
            var datas = new List<ReferralRewardData>();
            for (int i = 0; i < _rewardDatas.Count; i++)
            {
                if (_rewardDatas[i].stageId == _showingStageId)
                {
                    datas.Add(_rewardDatas[i]);
                }
            }

            if (datas.Count > 0)
            {
                var request = new C2SClaimReferralReward
                {
                    rewards = datas,
                    rewardGems = _gemNum
                };
                Singleton<UIManager>.Instance.ShowIndicator();
                Singleton<NetworkManager>.Instance.Send(request,
                    (obj, response) =>
                    {
                        Singleton<UIManager>.Instance.HideIndicator();
                        if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                        {
                            // Walking backward lets RemoveAt drop matching entries without
                            // skipping the entry that shifts into the freed slot.
                            for (int i = _rewardDatas.Count - 1; i >= 0; i--)
                            {
                                if (_rewardDatas[i].stageId == _showingStageId)
                                {
                                    _rewardDatas.RemoveAt(i);
                                }
                            }
                            var reward = TableManager.GetRewardByID(_stageRewardData.rewardId);
                            if (reward != null)
                            {
                                var prop = reward.rewards[0];
                                // The amount is the entry count times RandomValue, which matches
                                // _gemNum when the counts agree. For example, [3, 3, 5] after
                                // claiming stage 3 leaves [5], so Show is passed instead of Close.
                                if (_rewardDatas.Count == 0)
                                    GameUtils.ShowRewardByPropsId(prop.id, datas.Count * prop.RandomValue,
                                        "invite_friend_reward","", Close, datas.Count.ToString());
                                else
                                {
                                    m_Animator.Rebind();
                                    GameUtils.ShowRewardByPropsId(prop.id, datas.Count * prop.RandomValue,
                                        "invite_friend_reward","", Show, datas.Count.ToString());
                                }
                            }
                            else
                            {
                                Close();
                            }
                        }
                        else
                        {
                            Close();
                        }

                    }, (arg1, arg2) =>
                    {
                        // A network error closes the window, shows a server message box and hides
                        // the indicator that was shown before sending.
                        Close();
                        Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.UI_connection_servertips,
                            EnumTextKey.common_ok, EnumTextKey.UI_connection_title2);
                        Singleton<UIManager>.Instance.HideIndicator();
                        Debug.LogWarningFormat(
                            "QA-referral: OnClaim error, errno = {0}, msg = {1}, stageId: {2}",
                            arg1, arg2, _showingStageId);
                    });
            }
        }
    }
}
