/*
 * Runs the reward-choice screen for one finished delivery item. Show subscribes to ad-availability
 * events and checks whether the delivery guide is running. It then assigns left/right positions to
 * the two rewards if none are stored, reads the diamond price for swapping, refreshes the UI and
 * plays the box-opening animation. The animation event AnimOpenBoxOver reveals both cards and
 * restores a card choice already stored in the item. Swapping a reward costs diamonds or a
 * rewarded video. Taking a reward grants the props, hides the other card and marks the item sold,
 * and OnDestroy removes both event subscriptions.
 */
namespace JALDATIX.Delivery
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Delivery get reward controller. 领取奖励的控制器
    /// </summary>
    public class DeliveryGetRewardCtrOld : MonoBehaviour, IEventHandler<CheckRewardAdsEvent>, IEventHandler<GuideSkipEvent>
    {
        public Animator boxAnimator;
        public Animator card0Animator;
        public Animator card1Animator;
        public Text changeRewardCostText;
        public Button videoBtn;
        public DeliveryRewardCard card0;
        public DeliveryRewardCard card1;
        public GameObject bottomBtnsObj;
        public Text selectCardText;
        public GameObject boxObj;

        private DeliveryController _ctrl;
        private StorageDeliveryItem _data;
        private DeliveryRewardCard _selectingCard;
        private int _changeRewardCost;
        private bool _isGuiding;

        public void Show(StorageDeliveryItem data, DeliveryController ctrl)
        {
            // Paired with the unsubscribe in OnDestroy, so ad notifications arrive for as long as
            // this GameObject exists.
            EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);

            // Must run before SetShowIdx below, because SetShowIdx reads _isGuiding to decide
            // between fixed and random card positions.
            CheckGuide();

            _ctrl = ctrl;
            _data = data;
            _selectingCard = null;

            // A value of -1 means no sides have been assigned yet; once SetShowIdx writes them
            // into the stored item, reopening the screen keeps the same sides.
            if (_data.p0ShowIdx == -1)
            {
                SetShowIdx();
            }
            
            gameObject.SetActive(true);

            if (boxAnimator == null)
            {
                // Falls back to the child named "Box" only when no animator was assigned in the
                // inspector.
                boxAnimator = transform.Find("Box").GetComponent<Animator>();
            }

            // The card animators are always re-read from the card components, replacing any
            // inspector assignment.
            card0Animator = card0.GetComponent<Animator>();
            card1Animator = card1.GetComponent<Animator>();

            // Reads _ctrl, so it has to follow the assignment of _ctrl above.
            InitChangeRewardCost();
            UpdateUi();

            // QA log.
            Debug.Log("==============QA: BoxGetReward==============");
            Debug.LogFormat("Reward0, Id: {0}, Name: {1}, Count: {2}, Pos: {3}",
                _data.p0Id, _data.p0Id, _data.p0Num, _data.p0ShowIdx == 0 ? "Left" : "Right");
            Debug.LogFormat("Reward1, Id: {0}, Name: {1}, Count: {2}, Pos: {3}",
                _data.p1Id, _data.p1Id, _data.p1Num, _data.p1ShowIdx == 0 ? "Left" : "Right");
            Debug.Log("============================================");

            // The selection prompt stays visible and the bottom buttons stay hidden while no card
            // is chosen.
            selectCardText.enabled = true;
            bottomBtnsObj.SetActive(false);

            AnimOpenBox();
        }
        
        /// <summary>
        /// Takes priceDiamond from the delivery table row whose index equals the controller's
        /// current item index; for example, index 2 gives the third row's price. If no row matches,
        /// the previous value (initially 0) is kept.
        /// </summary>
        private void InitChangeRewardCost()
        {
            var tableDeliveryList = TableManager.GetDeliveryList();
            for (var i = 0; i < tableDeliveryList.Count; i++)
            {
                if (i == _ctrl.GetCurrentItemIdx())
                {
                    _changeRewardCost = tableDeliveryList[i].priceDiamond;
                }
            }
        }

        /// <summary>
        /// In guide mode p0 always goes left (0) and p1 right (1). Otherwise Random.Range(0, 2)
        /// returns 0 or 1 and p1 takes the other side, so idx 1 puts p0 right and p1 left.
        /// </summary>
        private void SetShowIdx()
        {
            if (_isGuiding)
            {
                _data.p0ShowIdx = 0;
                _data.p1ShowIdx = 1;
            }
            else
            {
                var idx = Random.Range(0, 2);
                _data.p0ShowIdx = idx;
                _data.p1ShowIdx = 1 - idx;
            }
        }

        private void UpdateUi()
        {
            changeRewardCostText.text = _changeRewardCost.ToString();
            UpdateVideoBtn();
        }

        /// <summary>
        /// 动画部分.
        /// </summary>
        private void AnimOpenBox()
        {
            // Rebind resets the animator so the open_box trigger plays from the start each time
            // Show is called.
            boxAnimator.Rebind();
            boxAnimator.SetTrigger("open_box");
        }
        
        // Anim Event.
        public void AnimOpenBoxOver()
        {
            if (_isGuiding)
            {
                GuideSelectCard();
            }
            
            card0.transform.Find("card0").gameObject.SetActive(true);
            card1.transform.Find("card0").gameObject.SetActive(true);
            
            card0Animator.Rebind();
            card1Animator.Rebind();
            card0Animator.SetTrigger("move");
            card1Animator.SetTrigger("move");
            
			// selectedIdx is -1 while nothing is picked; 0 restores card0 and any other
			// non-negative value restores card1.
			if (_data.selectedIdx >= 0)
			{
				if (_data.selectedIdx == 0)
				{
					SelectCard(card0);
				}
				else
				{
					SelectCard(card1);
				}
			}
        }

        private void UpdateVideoBtn()
        {
            if (videoBtn == null)
            {
                return;
            }
            
            // The button is shown only while the ad manager reports a rewarded ad available for
            // the DeliveryChangeReward placement.
            videoBtn.gameObject.SetActive(SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.DeliveryChangeReward));
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Destroying the object runs OnDestroy, which removes the event subscriptions.
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }

        public void OnSelectCard(DeliveryRewardCard card)
        {
            // Once a choice is stored in the item, later taps are ignored, so only the first
            // choice counts.
            if (_data.selectedIdx >= 0)
            {
                return;
            }
            
            SelectCard(card);
        }

        private void SelectCard(DeliveryRewardCard card)
        {
        }

        // 换一个.
        public void OnChangeCard()
        {
            // A swap needs a card that is currently being selected.
            if (_selectingCard == null)
            {
                return;
            }
            
            // The diamond count is checked against the swap price. On success the price is
            // deducted and a Diamond CurrencyChangedEvent is fired so currency displays refresh.
            // Otherwise the not-enough-gems window opens and nothing changes.
            if (Singleton<DiamondManager>.Instance.GetDiamond(false) >= _changeRewardCost)
            {
                Singleton<DiamondManager>.Instance.CostDiamond(_changeRewardCost, "tvshopping_change",
                    _ctrl.GetCurrentItemWaitHour().ToString(), "");
                EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(
                    CurrencyChangedEvent.CurrencyType.Diamond).Trigger();
            }
            else
            {
                GameUtils.PopWindowWhenGemNotEnough();
                return;
            }
            
            ChangeCard();
        }
        
        private void ChangeCard()
        {
        }

        // 领取完成.
        public void OnBeginGetReward(DeliveryRewardCard card, int propId, int num)
        {
            // The props are granted right away, before the get-reward animation finishes.
            Singleton<CurrencyManager>.Instance.IncProps(propId, num, "tvshopping_reward", false,
                _ctrl.GetCurrentItemWaitHour().ToString());

            // The card that was passed in stays visible and the other card is hidden.
            if (Equals(card, card0))
	        {
                card1.Hide();
            }
            else
	        {
                card0.Hide();
            }

            // soldFlag 1 makes DeliveryManager.Init show the choose-box screen the next time the
            // delivery UI is opened.
            _data.soldFlag = 1;

            selectCardText.enabled = false;

            bottomBtnsObj.SetActive(false);
            boxObj.gameObject.SetActive(false);
        }

        // 领取完成动画结束.
        public void OnEndGetReward()
        {
        }
        
        public void OnNotify(CheckRewardAdsEvent message)
        {
            UpdateVideoBtn();
        }

        /// <summary>
        /// After a rewarded ad completes, the button state is refreshed and the card is swapped
        /// without a diamond cost.
        /// </summary>
        public void OnWatchVideo()
        {
            SingletonPersistent<AdManager>.Instance.ShowRewardAds(
                AdDefine.GameRewardVideoAdsPlace.DeliveryChangeReward, (rewardId) =>
            {
                // Update UI.
                UpdateVideoBtn();
                    
                // Change reward.
                ChangeCard();
            });
        }

        private void CheckGuide()
        {
            // Guide mode applies only when the Delivery guide step is triggered and the guider is
            // running; only then is the skip event subscribed.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery))
            {
                if (SingletonOnce<UIGuider>.Instance.IsRunning)
                {
                    EventManager.Instance.Subscribe<GuideSkipEvent>(this);
                    _isGuiding = true;
                }
            }
        }

        private void GuideSelectCard()
        {
            
        }

        public void OnNotify(GuideSkipEvent message)
        {
            // Clears guide mode and unsubscribes, so later skip events are ignored.
            _isGuiding = false;
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }
    }
}
