/*
 * Drives the two-box reward panel for a finished delivery. The storage item holds two prizes, p0
 * and p1. The first box opens free and is claimed. The second box can then be opened with diamonds
 * or a rewarded video and claimed too. Progress is kept in _currStatus and mirrored into the
 * item's selectedIdx and soldFlag, so AnimShowBoxOver can resume the right step when the panel is
 * rebuilt. Button visibility follows only _currStatus. Every claim is reported to
 * DeliveryController, which blocks closing until the claim ends. While the delivery guide runs,
 * the panel taps its own buttons through UIGuider, fixes the prize order and makes the second box
 * free.
 */
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Delivery
{
    /// <summary>
    /// Shows or hides through the animator's "state" integer (1 show, 2 hide). _showing makes
    /// repeated calls no-ops, so the animation is not retriggered.
    /// </summary>
    public class DeliveryGetRewardBtn : MonoBehaviour
    {
        public Animator animator;

        public Button Button;

        private bool _showing;

        void Start()
        {
            // Falls back to the Animator on the same object when none is assigned.
            if (!animator)
            {
                animator = GetComponent<Animator>();
            }
        }

        public void Show()
        {
            if (_showing)
            {
                return;
            }
            _showing = true;
            animator.SetInteger("state", 1);
        }

        public void Hide()
        {
            if (!_showing)
            {
                return;
            }
            _showing = false;
            animator.SetInteger("state", 2);
        }
    }

    public class DeliveryGetRewardCtr : MonoBehaviour,
        IEventHandler<CheckRewardAdsEvent>,
        IEventHandler<GuideSkipEvent>
    {
        public DeliveryGetRewardBtn openBoxBtn;
        public DeliveryGetRewardBtn claimBtn;
        public DeliveryGetRewardBtn diamondBtn;
        public DeliveryGetRewardBtn videoBtn;
        public DeliveryRewardCard card;
        public DeliveryRewardBoxCtr boxCtr;
        public Text moreGiftText;
        public Text diamondBtnCostText;

        private DeliveryGetRewardCtr.Status _currStatus = Status.None;
        private DeliveryController _ctrl;
        private StorageDeliveryItem _data;
        /// <summary>
        /// Diamond price of the second box, from the table row at the current item index; forced to
        /// 0 under the guide.
        /// </summary>
        private int _openSecondCost;
        /// <summary>
        /// Blocks a second OnClaim until OnEndGetReward.
        /// </summary>
        private bool _claiming;

        /// <summary>
        /// Set by CheckGuide and cleared by GuideSkipEvent.
        /// </summary>
        private bool _isGuiding = false;

        void Start()
        {
            EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
            EventManager.Instance.Subscribe<GuideSkipEvent>(this);
        }

        void OnDestroy()
        {
            EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }

        /// <summary>
        /// Stores the item and controller, checks for the guide, reads the price and starts the box
        /// display; the remaining setup is done in AnimShowBoxOver.
        /// </summary>
        public void Show(StorageDeliveryItem data, DeliveryController ctrl)
        {
            _data = data;
            _ctrl = ctrl;
            CheckGuide();

            InitOpenSecondCost();
            boxCtr.Init(this);
            boxCtr.ShowBox();
            moreGiftText.enabled = false;
        }

        /// <summary>
        /// With status None, the step is restored from selectedIdx. -1 is fresh (prize order is
        /// randomised), 0 or 1 means that box was opened but not claimed, and -2 means the first
        /// prize was claimed. Any other status means the box was re-shown after the first claim, so
        /// only the guide's second step runs.
        /// </summary>
        public void AnimShowBoxOver()
        {
            if (_currStatus == Status.None)
            {
                if (_data.selectedIdx == -1)
                {
                    SetShowIdx();
                    _currStatus = Status.None;
                    UpdateUi();
                }
                else if (_data.selectedIdx == 0)
                {
                    _currStatus = Status.OpenedFirst;
                    OpenBox();
                }
                else if (_data.selectedIdx == 1)
                {
                    _currStatus = Status.OpenedSecond;
                    OpenBox();
                }
                else if (_data.selectedIdx == -2)
                {
                    _currStatus = Status.ClaimedFirst;
                    UpdateUi();
                }

                if (_isGuiding)
                {
                    GuideOpenFirst();
                }
            }
            else
            {
                if (_isGuiding)
                {
                    GuideOpenSecond();
                }
            }
        }

        void InitOpenSecondCost()
        {
            // Picks the row whose position equals currItemIdx; if no row matches, the price keeps
            // its previous value.
            var list = TableManager.GetDeliveryList();
            for (int i = 0; i < list.Count; i++)
            {
                if (i == _ctrl.GetCurrentItemIdx())
                {
                    _openSecondCost = list[i].priceDiamond;
                }
            }
        }

        /// <summary>
        /// The two show indices are always complementary. Random.Range on ints excludes the max, so
        /// b is 0 or 1; with b = 1, p0ShowIdx is 1 and p1ShowIdx is 0, so the first box reveals p1.
        /// </summary>
        void SetShowIdx()
        {
            if (_isGuiding)
            {
                _data.p0ShowIdx = 0;
                _data.p1ShowIdx = 1;
                return;
            }
            var b = Random.Range(0, 2);
            _data.p0ShowIdx = b;
            _data.p1ShowIdx = 1 - b;
        }

        void UpdateUi()
        {
            UpdateBtns();
        }

        void UpdateBtns()
        {
            switch (_currStatus)
            {
                case Status.None:
                    openBoxBtn.Show();
                    claimBtn.Hide();
                    diamondBtn.Hide();
                    videoBtn.Hide();
                    break;
                case Status.OpenedFirst:
                    openBoxBtn.Hide();
                    claimBtn.Show();
                    diamondBtn.Hide();
                    videoBtn.Hide();
                    break;
                case Status.ClaimedFirst:
                    openBoxBtn.Hide();
                    claimBtn.Hide();
                    diamondBtn.Show();
                    videoBtn.Show();
                    // Runs after Show, so the video button's object is deactivated when no
                    // rewarded ad is available.
                    UpdateVideoBtn();
                    moreGiftText.enabled = true;
                    if (_isGuiding)
                    {
                        // During the guide the second box costs nothing, so the guided diamond tap
                        // passes the diamond check.
                        _openSecondCost = 0;
                    }
                    diamondBtnCostText.text = _openSecondCost.ToString();
                    break;
                case Status.OpenedSecond:
                    openBoxBtn.Hide();
                    claimBtn.Show();
                    diamondBtn.Hide();
                    videoBtn.Hide();
                    break;
                case Status.ClaimedSecond:
                    openBoxBtn.Hide();
                    claimBtn.Hide();
                    diamondBtn.Hide();
                    videoBtn.Hide();
                    break;
                default:
                    break;
            }
        }

        void UpdateVideoBtn()
        {
            if (videoBtn == null)
            {
                return;
            }
            videoBtn.gameObject.SetActive(SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DeliveryChangeReward));
        }

        /// <summary>
        /// Only p0ShowIdx is read. The first box shows the prize whose show index is 0 and the
        /// second box shows the other; with p0ShowIdx 1, the first box shows p1 and the second p0.
        /// </summary>
        void InitCard()
        {
            if (_currStatus == Status.OpenedFirst)
            {
                if (_data.p0ShowIdx == 0)
                {
                    card.Init(_data.p0Id, _data.p0Num, this);
                }
                else
                {
                    card.Init(_data.p1Id, _data.p1Num, this);
                }
            }
            else if (_currStatus == Status.OpenedSecond)
            {
                if (_data.p0ShowIdx == 0)
                {
                    card.Init(_data.p1Id, _data.p1Num, this);
                }
                else
                {
                    card.Init(_data.p0Id, _data.p0Num, this);
                }
            }
        }

        /// <summary>
        /// The card must be filled before the box-open animation and the card are shown.
        /// </summary>
        void OpenBox()
        {
            moreGiftText.enabled = false;
            InitCard();
            boxCtr.OpenBox();
            card.Show();
            UpdateUi();
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ChestFall);
        }

        /// <summary>
        /// The free first box; records selectedIdx 0 and soldFlag 0 in storage before opening.
        /// </summary>
        public void OnOpenBox()
        {
            _currStatus = Status.OpenedFirst;
            _data.selectedIdx = 0;
            _data.soldFlag = 0;
            OpenBox();
        }

        /// <summary>
        /// Spends diamonds only when the balance covers the price. The log call gets the current
        /// wait hours as text, and a currency-changed event refreshes displays.
        /// </summary>
        public void OnDiamondOpenBox()
        {
            if (Singleton<DiamondManager>.Instance.GetDiamond() >= _openSecondCost)
            {
                Singleton<DiamondManager>.Instance.CostDiamond(_openSecondCost, "tvshopping_change", _ctrl.GetCurrentItemWaitHour().ToString());
                EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();
            }
            else
            {
                GameUtils.PopWindowWhenGemNotEnough();
                return;
            }
            _currStatus = Status.OpenedSecond;
            _data.selectedIdx = 1;
            _data.soldFlag = 0;
            OpenBox();
        }

        /// <summary>
        /// The ad callback can arrive after the panel is destroyed. The this checks skip the UI
        /// work, but storage is still updated so a reopen resumes at the second box.
        /// </summary>
        public void OnVideoOpenBox()
        {
            SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DeliveryChangeReward,
                rewardId =>
                {
                    if (this)
                    {
                        UpdateVideoBtn();
                    }
                    _currStatus = Status.OpenedSecond;
                    _data.selectedIdx = 1;
                    _data.soldFlag = 0;
                    if (this)
                    {
                        OpenBox();
                    }
                });
        }

        /// <summary>
        /// Moves Opened to Claimed for whichever box is open, then starts the reward display.
        /// Completion arrives through AnimShowRewardOver.
        /// </summary>
        public void OnClaim()
        {
            if (_claiming)
            {
                return;
            }
            _claiming = true;
            card.Hide();
            if (_currStatus == Status.OpenedFirst)
            {
                _currStatus = Status.ClaimedFirst;
            }
            else if (_currStatus == Status.OpenedSecond)
            {
                _currStatus = Status.ClaimedSecond;
            }
            claimBtn.Hide();
            OnBeginGetReward();
            boxCtr.ShowReward();
        }

        public void AnimShowRewardOver()
        {
            OnEndGetReward();
        }

        /// <summary>
        /// Clearing selectedIdx and setting soldFlag 1 marks the item as taken; the entry button
        /// then treats it as no delivery. The reward shown and logged is the card's prop id and
        /// count.
        /// </summary>
        void OnBeginGetReward()
        {
            _data.selectedIdx = -1;
            _data.soldFlag = 1;
            _ctrl.OnBeginGetReward();
            // 获得物品界面
            GameUtils.ShowRewardByPropsId(card.PropsId, card.PropsNum, "tvshopping_reward", "", null, "-1");
            // 日志
            var storageData = SingletonPersistent<StorageManager>.Instance.GetStorage().delivery;
            Singleton<LogMan>.Instance.DeliveryReward(storageData.currItemIdx, card.PropsId, card.PropsNum);
        }

        /// <summary>
        /// After the first claim, the box is shown again and selectedIdx becomes -2, so a reopen
        /// resumes at ClaimedFirst. After the second claim, control goes back to the controller,
        /// which reopens the choose-box view.
        /// </summary>
        public void OnEndGetReward()
        {
            _claiming = false;
            if (_currStatus == Status.ClaimedFirst)
            {
                boxCtr.ShowBox();
                UpdateUi();
                _ctrl.OnGetRewardOver(false);
                _data.selectedIdx = -2;
            }
            else if (_currStatus == Status.ClaimedSecond)
            {
                if (_isGuiding)
                {
                    _ctrl.GuideOnGetReward();
                }
                else
                {
                    _ctrl.OnGetRewardOver(true);
                }
            }
        }

        public void AnimOpenBoxOver()
        {

        }

        public void Hide()
        {
            // Deactivating before Destroy hides the panel at once; Destroy itself takes effect at
            // the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        /// <summary>
        /// Read by DeliveryController.OnBtnClose to turn a close into a return to the choose-box
        /// view.
        /// </summary>
        public bool ShouldShowChooseBoxIfClose()
        {
            return _currStatus == Status.ClaimedFirst;
        }

        public void OnNotify(CheckRewardAdsEvent message)
        {
            // Re-evaluates whether a rewarded ad can be shown each time an ad check event arrives.
            UpdateVideoBtn();
        }

        #region 引导

        /// <summary>
        /// 检测是否开启引导
        /// </summary>
        void CheckGuide()
        {
            // Guiding only when the delivery guide step is triggered and the guider is running.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery) && SingletonOnce<UIGuider>.Instance.IsRunning)
            {
                EventManager.Instance.Subscribe<GuideSkipEvent>(this);
                _isGuiding = true;
            }
        }

        /// <summary>
        /// Chains the guide steps. It points at the open button and invokes its onClick when
        /// tapped, then points at the claim button and invokes that, then makes a final GuidePoint
        /// call. The captured button variable is reassigned between steps.
        /// </summary>
        void GuideOpenFirst()
        {
            var button = openBoxBtn.Button;
            if (button != null && SingletonOnce<UIGuider>.Instance != null)
            {
                var rect = button.GetComponent<RectTransform>();
                SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, () =>
                {
                    button.onClick.Invoke();
                    button = claimBtn.Button;
                    rect = button.GetComponent<RectTransform>();
                    SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, () =>
                    {
                        button.onClick.Invoke();
                        SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 10000, false);
                    });
                });
            }
        }

        /// <summary>
        /// Same chain for the diamond button; the second box's price is 0 under the guide.
        /// </summary>
        void GuideOpenSecond()
        {
            var button = diamondBtn.Button;
            if (button != null && SingletonOnce<UIGuider>.Instance != null)
            {
                var rect = button.GetComponent<RectTransform>();
                SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, () =>
                {
                    button.onClick.Invoke();
                    button = claimBtn.Button;
                    rect = button.GetComponent<RectTransform>();
                    SingletonOnce<UIGuider>.Instance.GuidePoint(rect, true, () =>
                    {
                        button.onClick.Invoke();
                        SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 10000, false);
                    });
                });
            }
        }

        public void OnNotify(GuideSkipEvent message)
        {
            // Ends guiding, so AnimShowBoxOver no longer drives the buttons, and drops the skip
            // subscription.
            _isGuiding = false;
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }

        #endregion

        /// <summary>
        /// Declared in the order the panel moves through: first box opened and claimed, then second
        /// box opened and claimed.
        /// </summary>
        enum Status
        {
            None,
            OpenedFirst,
            ClaimedFirst,
            OpenedSecond,
            ClaimedSecond,
        }
    }
}
