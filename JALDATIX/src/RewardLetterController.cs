/*
 * Popup that displays the first reward of a reward-letter batch and claims it. OnOpened takes the
 * batch, keeps the remainder, reads the item id and amount from the reward's content map, formats
 * the amount by item kind and loads the icon asynchronously. OnCollect grants fun-page rewards
 * locally. Other rewards are claimed on the server and granted only if the server marks that
 * reward id as claimed. Afterwards any remaining rewards are handed to BackgroundDataManager and a
 * CheckRewardEvent is raised so the next letter can be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.Assertions;
using System.Collections.Generic;

/// <summary>
/// Popup that shows a reward letter and lets the player claim it.
/// </summary>
public class RewardLetterController : UIPopWindow
{
    public enum RewardStatus {
        Sent= 0, // 已发放
        Claimd= 1,  // 已领取
    }

    /// <summary>
    /// Argument passed to OnOpened: the pending rewards, of which the first is shown here, and
    /// whether they come from the fun page, which skips the server claim.
    /// </summary>
    public class RewardLetterArg
    {
        public List<LetterRewards> rewards;
        public bool isFunPageRewards;
    }
    public Text m_TitleText;
    public Text m_ContentText;
    public Text m_NameText;
    public Text m_RewardText;
    public Image m_Icon;


    private LetterRewards m_Reward;
    private List<LetterRewards> m_RewardList;
    private RewardLetterArg m_RewardLetterArg;
    /// <summary>
    /// Set on the first OnCollect and cleared only by a network error, so further taps are ignored
    /// after a claim has started or completed.
    /// </summary>
    private bool m_IsClaiming = false;//当前是否在领取中
    /// <summary>
    /// Item id and amount read from the reward's content; both start at 0 and stay there if no key
    /// parses as an integer.
    /// </summary>
    private int m_ItemId = 0;
    private int m_ItemCount = 0;

    /// <summary>
    /// Raises the opened event.
    /// </summary>
    /// <param name="arg">Argument.</param>
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        m_RewardLetterArg = (RewardLetterArg)arg;
        var rewards = m_RewardLetterArg.rewards;
        m_Reward = rewards[0];
        if(rewards.Count>0){
            // Copies the batch and drops the shown entry, so m_RewardList holds the rewards still
            // to come and the caller's list is left intact.
            m_RewardList = new List<LetterRewards>(rewards);
            m_RewardList.RemoveAt(0);
        }
        
        if (m_Reward.content != null)
        {
            // Each key that parses as an integer overwrites both id and count, so with several
            // item entries the last one in enumeration order is displayed and granted.
            foreach (KeyValuePair<string, int> pair in m_Reward.content)
            {
                int _parsedId;
                if (int.TryParse(pair.Key, out _parsedId))
                {
                    m_ItemId = _parsedId;
                    m_ItemCount = pair.Value;
                }
            }
        } else {
            Debug.Log("RewardLetterController item is null");
            // A reward without content closes the popup right away, but the rest of this method
            // still runs.
            OnBtnClose();
        }

        if (m_Reward.info != null) {
            m_TitleText.text = m_Reward.info.title;
            m_ContentText.text = m_Reward.info.message;
        }
        // Item 5 is granted as unlimited energy in AddReward, and its amount is shown as an
        // hh:mm:ss time.
        if (m_ItemId == 5)
        {
            string _buyText = Utils.GetTimeString("%hh:%mm:%ss", m_ItemCount);
            m_RewardText.text = _buyText;
        }
        else if (m_ItemId == ItemDefine.ELITESPINBAG_ALL_TIME_20
            || m_ItemId == ItemDefine.XSPIN_POINT_TIME_21
            || m_ItemId == ItemDefine.XSPIT_PACKAGE_CASH_22
            || m_ItemId == ItemDefine.INFO_XSPIN_ALL_TIME_18)
        {
            // These items carry a duration as their amount, which GameUtils formats.
            m_RewardText.text = GameUtils.GetDurationDisplayText(m_ItemCount);
        }
        else if (m_ItemId == ItemDefine.XSPIN_END_TIME_19)
        {
            // For this item the amount is an absolute end time in server seconds, and the display
            // is the time left, clamped at 0. Example: amount 1000 with server time 900 gives 100,
            // and with server time 1100 gives 0. If the server time is 0 or less, 0 is shown.
            int _restTime = 0;
            long _curTime = GameUtils.GetServerTimeInSecond();
            if (_curTime > 0)
            {
                _restTime = (int)(m_ItemCount - _curTime);
                if (_restTime < 0)
                {
                    _restTime = 0;
                }
            }
            m_RewardText.text = GameUtils.GetDurationDisplayText(_restTime);
        } 
        else if (m_ItemId == 16 || m_ItemId == 17)
        {
            // Items 16 and 17 always display 1, whatever their amount.
            m_RewardText.text = "1";
        } else
        {
            m_RewardText.text = m_ItemCount.ToString();
        }

        // The icon is set in the atlas callback; if the item id has no props entry, the icon keeps
        // its previous sprite.
        ResourceManager.LoadCommonAtlas((SpriteAtlas atlas) =>
        {
            TableProps _item = TableManager.GetPropsByID(m_ItemId);
            Sprite _itemIcon = null;
            if (_item != null) {
                _itemIcon = atlas.GetSprite(_item.icon);
                m_Icon.sprite = _itemIcon;
            }
        });
    }

    /// <summary>
    /// OnCollect.
    /// </summary>
    public void OnCollect()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Ignores taps while a claim is pending or after it has completed.
        if (m_IsClaiming) {
            return;
        }
        
        m_IsClaiming = true;
        // 海外发奖界面发奖不需要发送请求到服务器
        if (m_RewardLetterArg.isFunPageRewards) {
            // Fun-page rewards are granted on the client without a server claim, and the popup
            // closes.
            AddReward(m_ItemId, m_ItemCount, "reward_key", m_Reward.info.code);
            OnBtnClose();
            return;
        }
		
        C2SClaimRewards _claim = new C2SClaimRewards();
        _claim.rewardIds = new List<string>();
        // Claims only the displayed reward; the rest stay in m_RewardList for later letters.
        _claim.rewardIds.Add(m_Reward._id);
        DebugUtil.Log("C2SClaimRewardsrotocol send {0}", JsonUtility.ToJson(_claim));
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<NetworkManager>.Instance.Send(_claim, (S2CBaseProtocol obj, string response) =>
        {
            Singleton<UIManager>.Instance.HideIndicator();
            int _errorNo = obj.errno;
            // A non-success errno grants nothing, and the popup still closes at the end of this
            // handler.
            if (_errorNo == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                bool needGiveReward = false;
                List<ClaimRrwards> _reward = (obj as S2CClaimRewards).data;
                if (_reward.Count > 0)
                {
                    // Grants only when the response lists this reward's id with a true status, so
                    // a reward the server did not mark as claimed is not added locally.
                    ClaimRrwards _result = _reward.Find((re) =>
                    {
                        return re.id == m_Reward._id;
                    });
                    if (_result != null && _result.status)
                    {
                        needGiveReward = true;
                    }
                }
                if (needGiveReward) {
                    AddReward(m_ItemId, m_ItemCount, "reward_letter");
                }
                // Remaining rewards are published and CheckRewardEvent is raised so the next
                // letter can open; with none left, the shared list is reset to null.
                if (m_RewardList.Count > 0) {
                    Singleton<BackgroundDataManager>.Instance.RewardsList = m_RewardList;
                    EventManager.Instance.Trigger<CheckRewardEvent>().Data().Trigger();
                } else {
                    Singleton<BackgroundDataManager>.Instance.RewardsList = null;
                }
            }
            OnBtnClose();
        }, (long errno, string desc) => {
            // A network error leaves the popup open and re-enables OnCollect so the player can
            // retry.
            m_IsClaiming = false;
            DebugUtil.Log("C2SClaimRewards Net OnError.responseCode:{0},error:{1}", errno, desc);            
        }
        , null
        , null
        , true,10);
    }

    /// <summary>
    /// Adds the reward.
    /// </summary>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemCount">Item count.</param>
    /// <param name="reason"></param>
    private void AddReward(int itemId, int itemCount,string reason,string param = "-1")
    {
        // Item 5 goes to EnergyManager as unlimited energy time. All others go through
        // CurrencyManager.IncProps, and the action it returns, when not null, runs immediately.
        if (itemId == 5)
        {
            Singleton<EnergyManager>.Instance.AddEnergyUnlimit(itemCount,"reward_letter","");
        }
        else
        {
            System.Action _addPropsEff = Singleton<CurrencyManager>.Instance.IncProps(itemId, itemCount, "reward_letter",false, m_Reward.info.code);
            if(_addPropsEff != null)
            {
                _addPropsEff();
            }
        }
    }
}
