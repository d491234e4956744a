/*
 * Owns the persisted delivery data and decides which delivery screen to open. Show blocks touches
 * and re-checks the guide state. Init then refreshes the stored items when a new day begins and
 * picks ChooseBox, Deliverying or GetReward. Show loads the matching sub-prefab, and ShowMainObj
 * opens the main pop window the first time or reuses its controller. InitNewData builds one item
 * per delivery table row, each with two weighted random rewards from that row's pack; during the
 * guide the first item uses fixed rewards. The timing helpers combine server time, the stored
 * start time currGT and per-video hour reductions. The guide section passes a completion callback
 * between StartGuide, GuideOver and the skip event.
 */
namespace JALDATIX.Delivery
{
    using JALDATIX.Framework.TimerUtil;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeliveryManager : Singleton<DeliveryManager>, IEventHandler<GuideSkipEvent>
    {
        /// <summary>
        /// 界面显示的类型，是选箱子，送货中，还是领取奖励.
        /// </summary>
        public enum DeliveryShowingType
        {
            None,
            /// <summary>
            /// 选箱子.
            /// </summary>
            ChooseBox,
            /// <summary>
            /// 正在送货.
            /// </summary>
            Deliverying,
            /// <summary>
            /// 领取奖励.
            /// </summary>
            GetReward,
        }

        private DeliveryShowingType _showingType;
        private StorageDelivery _data;
        private DeliveryController _ctrl;

        /// <summary>
        /// 引导流程部分.
        /// </summary>
        private bool _isGuiding;
        /// <summary>
        /// Stored by StartGuide and cleared after it is invoked, so it runs at most once.
        /// </summary>
        private Action _guideOverCallback;

        public DeliveryShowingType ShowingType { get { return _showingType; } }
        public StorageDelivery Data { get { return _data; } }

        /// <summary>
        /// Holds the random weight drawn for each accepted reward, for the QA log; fixed guide
        /// rewards add -1. The log reads two entries per item at i*2 and i*2+1.
        /// </summary>
        private List<int> weights = new List<int>();

        public DeliveryManager()
        {
            // Read once here and read again in Init on every Show.
            _data = SingletonPersistent<StorageManager>.Instance.GetStorage().delivery;

            // Subscribed once per singleton instance; GuideOver and OnNotify unsubscribe.
            EventManager.Instance.Subscribe<GuideSkipEvent>(this);
        }

        public void Show()
        {
            // 强制阻挡触碰
            UIRoot.Instance.SetTouchBlock(true);

            // Check guide.
            CheckGuide();
            
            Init();

            // Init always assigns one of the three screen types, so None never reaches this
            // switch.
            switch (_showingType)
            {
                case DeliveryShowingType.ChooseBox:
                    LoadSubObj("delivery/Prefabs/choose_box", ShowMainObj);
                    break;
                case DeliveryShowingType.Deliverying:
                    LoadSubObj("delivery/Prefabs/deliverying_box", ShowMainObj);
                    break;
                case DeliveryShowingType.GetReward:
                    LoadSubObj("delivery/Prefabs/get_reward", ShowMainObj);
                    break;
            }
        }

        private void LoadSubObj(string path, Action<GameObject> loadOverCallback)
        {
            // A null callback is tolerated; the loaded object is simply ignored.
            ResourceManager.LoadUI(path, (obj) =>
              {
                  if (loadOverCallback != null)
                  {
                      loadOverCallback(obj);
                  }
              });
        }

        private void ShowMainObj(GameObject subObj)
        {
            // On the first show the pop window is opened with the sub-object attached, and the
            // controller is captured in the open callback, where the touch block is also lifted.
            // On later shows the existing controller receives the new sub-object via Open and then
            // Show.
            if (_ctrl == null)
            {
                UIManager.Instance.OpenPopWindow<UIPopWindow>("delivery/Prefabs/delivery", wnd =>
                {
                    _ctrl = wnd.GetComponent<DeliveryController>();

                    // 解除强制阻挡触碰
                    UIRoot.Instance.SetTouchBlock(false);

                }, subObj, null, false);
            }
            else
            {
                UIRoot.Instance.SetTouchBlock(false);
                _ctrl.Open(subObj);
                _ctrl.Show();
            }
        }

        private void Init()
        {
            _data = SingletonPersistent<StorageManager>.Instance.GetStorage().delivery;
            // A negative ct means the data was never initialised, so new items are built; new
            // items are also built when CheckNeedRefreshData says a new day has started.
            if (_data.ct < 0 || CheckNeedRefreshData())
            {
                InitNewData();
            }

            // With no current item, or a current item already sold, the player chooses a box.
            // Otherwise the reward screen opens if the wait is over, or the countdown screen if it
            // is not.
            if (_data.currItemIdx < 0 || _data.items[_data.currItemIdx].soldFlag == 1)
            {
                _showingType = DeliveryShowingType.ChooseBox;
            }
            else
            {
                if (CheckDeliverOver(_data.items[_data.currItemIdx]))
                {
                    _showingType = DeliveryShowingType.GetReward;
                }
                else
                {
                    _showingType = DeliveryShowingType.Deliverying;
                }
            }
        }

        /// <summary>
        /// 检测是否已经送货完成.
        /// </summary>
        /// <returns></returns>
        public bool CheckDeliverOver(StorageDeliveryItem data)
        {
            // Uses the shared start time currGT rather than a per-item time. Example: waitHour 8,
            // 5 hours passed and 2 videos at 1 hour each gives 7 < 8, so the delivery is not over.
            var passedTime = NewTimeUtils.GetServerTime() - _data.currGT;
            var passedHours = (float) TimeSpan.FromSeconds(passedTime).TotalHours;
            var gotHours = data.vCnt * Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;
            if (passedHours + gotHours >= data.waitHour)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获得解锁的道具Id列表.
        /// </summary>
        /// <returns></returns>
        public List<int> GetUnlockedPropIds()
        {
            // Checks ids 6 through 13 in order, which is the same set IsBuff recognises; the
            // capacity of 8 equals that maximum.
            var props = new List<int>(8);

            if (GameUtils.IsPropsValid(6))
            {
                props.Add(6);
            }

            if (GameUtils.IsPropsValid(7))
            {
                props.Add(7);
            }

            if (GameUtils.IsPropsValid(8))
            {
                props.Add(8);
            }

            if (GameUtils.IsPropsValid(9))
            {
                props.Add(9);
            }

            if (GameUtils.IsPropsValid(10))
            {
                props.Add(10);
            }

            if (GameUtils.IsPropsValid(11))
            {
                props.Add(11);
            }

            if (GameUtils.IsPropsValid(12))
            {
                props.Add(12);
            }

            if (GameUtils.IsPropsValid(13))
            {
                props.Add(13);
            }

            return props;
        }

        /// <summary>
        /// 检测是否需要刷新数据.
        /// </summary>
        /// <returns></returns>
        private bool CheckNeedRefreshData()
        {
            // An active, unsold item blocks any refresh, so a delivery in progress survives a day
            // change.
            if (_data.currItemIdx >= 0 && _data.items[_data.currItemIdx].soldFlag == 0)
            {
                return false;
            }

            var lastTime = NewTimeUtils.TimeStampToUtcDateTime((int) _data.ct);
            var lastDateInt = NewTimeUtils.TimeToDateInt(lastTime);

            // Refreshes only when the date of the current refresh time is later than the date of
            // the stored ct.
            if (NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime()) > lastDateInt)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 初始化数据.
        /// </summary>
        public void InitNewData()
        {
            // Clears every item and the current index, so the player has to choose a box again.
            _data.items.Clear();
            _data.currItemIdx = -1;

            // 记录基础时间.
            var baseCt = NewTimeUtils.UtcDateTimeToTimeStamp(NewTimeUtils.GetRefreshDataTime());
            // ct is set to the refresh time rather than the current time, so the next date
            // comparison in CheckNeedRefreshData uses the same basis.
            _data.ct = baseCt;

            // Cleared here and filled by GetRewardByPackId, which appends one entry per accepted
            // draw.
            weights.Clear();
            var tableDeliveryList = TableManager.GetDeliveryList();
            for (var i = 0; i < tableDeliveryList.Count; i++)
            {
                var tableDelivery = tableDeliveryList[i];

                RewardProps p0, p1;
                StorageDeliveryItem data;

                // The first guide item has fixed rewards and preset positions 0 and 1, so the
                // reward screen skips random placement. The two -1 entries keep weights aligned
                // with the i*2 indexing used by the log.
                if (_isGuiding && i == 0)
                {
                    data = new StorageDeliveryItem(true)
                    {
                        soldFlag = 0,
                        waitHour = tableDelivery.waitingHour,
                        vCnt = 0,
                        p0Id = 10,
                        p0Num = 1,
                        p0ShowIdx = 0,
                        p1Id = 2,
                        p1Num = 200,
                        p1ShowIdx = 1,
                        selectedIdx = -1,
                    };
                    _data.items.Add(data);
                    weights.Add(-1);
                    weights.Add(-1);
                }
                else
                {
                    // Two independent draws from the same reward pack.
                    p0 = GetRewardByPackId(tableDelivery.rewardPackId);
                    p1 = GetRewardByPackId(tableDelivery.rewardPackId);

                    // p1 is redrawn only while both rewards are the same buff; two identical
                    // non-buff rewards are allowed.
                    while (IsBuff(p0.id) && IsBuff(p1.id) && p1.id == p0.id)
                    {
                        p1 = GetRewardByPackId(tableDelivery.rewardPackId);
                    }

                    data = new StorageDeliveryItem(true)
                    {
                        soldFlag = 0,
                        waitHour = tableDelivery.waitingHour,
                        vCnt = 0,
                        p0Id = p0.id,
                        p0Num = p0.RandomValue,
                        p0ShowIdx = -1,
                        p1Id = p1.id,
                        p1Num = p1.RandomValue,
                        p1ShowIdx = -1,
                        selectedIdx = -1,
                    };
                    _data.items.Add(data);
                }
            }

            Debug.Log("==============QA: BoxRefresh==============");
            for (var i = 0; i < _data.items.Count; i++)
            {
                var tmpItem = _data.items[i];
                Debug.LogFormat("BoxType: Box{0}", i);
                Debug.LogFormat("----Reward0, Weight: {0}, Id: {1}, Name: {2}, Count: {3}", weights[i*2],
                    tmpItem.p0Id, tmpItem.p0Id, tmpItem.p0Num);
                Debug.LogFormat("----Reward1, Weight: {0}, Id: {1}, Name: {2}, Count: {3}", weights[i*2+1],
                    tmpItem.p1Id, tmpItem.p1Id, tmpItem.p1Num);
            }
            Debug.Log("==========================================");
        }

        private RewardProps GetRewardByPackId(int packId)
        {
            // A weighted pick over the pack. Example: weights 5, 3, 2 give a total of 10. A draw
            // of w = 6 fails at cumulative 5 and matches at 8, so the second entry is chosen.
            var pack = TableManager.GetRewardPackByID(packId);

            // 计算总的权重.
            var totalWeight = 0;
            for (var i = 0; i < pack.weights.Count; i++)
            {
                totalWeight += pack.weights[i].weight;
            }
            
            // WHILE Begin.
            var repeat = true;
            RewardProps p = null;
            // Loops until a draw is accepted. A buff is rejected if it is not valid or the player
            // already holds at least deliveryNoneRandomBuffNumLimit of it. Only the accepted w is
            // recorded in weights.
            while (repeat)
            {
                // 随机一个数.
                var w = UnityEngine.Random.Range(0, totalWeight); 

                var rewardId = -1;
                var weightTemp = 0;
                for (var i = 0; i < pack.weights.Count; i++)
                {
                    weightTemp += pack.weights[i].weight;
                    if (w < weightTemp)
                    {
                        rewardId = pack.weights[i].id;
                        break;
                    }
                }

                var reward = TableManager.GetRewardByID(rewardId);
                // Each reward entry used by this pack must hold exactly one prop; any other count
                // throws.
                if (reward.rewards.Count != 1)
                {
                    throw new UnityException("Reward num must be 1!");
                }
                
                p = reward.rewards[0];
                if (IsBuff(p.id) && (!GameUtils.IsPropsValid(p.id) || 
                    Singleton<CurrencyManager>.Instance.GetPropsCount(p.id) >= Singleton<Globals>.Instance.V.deliveryNoneRandomBuffNumLimit))
                {
                    repeat = true;
                }
                else
                {
                    repeat = false;
                    weights.Add(w);
                }
            }
            // WHILE end.

            return p;
        }

        private bool IsBuff(int propId)
        {
            // Ids 6 through 13 count as buffs, the same ids GetUnlockedPropIds checks.
            return propId == 6 || propId == 7 || propId == 8 ||
                   propId == 9 || propId == 10 || propId == 11 ||
                   propId == 12 || propId == 13;
        } 

        /// <summary>
        /// 获取送货完成需要等待的剩余时间.
        /// </summary>
        /// <returns></returns>
        public int GetDeliveryFinishNeedSeconds()
        {
            if (_data.currItemIdx < 0)
            {
                // Returns -1 when no box has been chosen.
                return -1;
            }

            var currItem = _data.items[_data.currItemIdx];

            var dt = TimeSpan.FromSeconds(NewTimeUtils.GetServerTime() - _data.currGT);

            var passedHours = (float) dt.TotalHours;
            var gotHours = currItem.vCnt * Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;

            // The remaining hours can go negative once the wait is over. Example: waitHour 4, 1.5
            // hours passed and 1 hour reduced leaves 1.5 hours, returned as 5400 seconds (the cast
            // truncates).
            var neddSeconds = ((currItem.waitHour - passedHours - gotHours));

            return (int) (neddSeconds * 3600);
        }

        public void OnHideOver()
        {
            var world = SingletonOnce<WorldController>.Instance;
            // The delivery button animation plays only when a world controller exists.
            if (world)
            {
                world.TopController.deliveryBtn.ShowAnim();
            }
        }

        #region 引导.

        public void StartGuide(Action callback)
        {
            // If a box was already chosen, the guide is stopped and marked finished, and the
            // callback runs immediately.
            if (_data.currItemIdx >= 0)
            {
                SingletonOnce<UIGuider>.Instance.StopGuide();
                GuideUtils.FinishGuide(UIGuideStep.Delivery);
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            // Guide start.
            _guideOverCallback = callback;
            SingletonOnce<UIGuider>.Instance.StartGuide(UIGuideStep.Delivery);

            // Guide point.
            var btn = SingletonOnce<WorldController>.Instance.TopController.deliveryBtn.GetComponentInChildren<Button>();
            if (btn != null && SingletonOnce<UIGuider>.Instance != null)
            {
                var rtTarget = btn.GetComponent<RectTransform>();
                // The pointer's action invokes the delivery button's click.
                SingletonOnce<UIGuider>.Instance.GuidePoint(rtTarget, true, btn.onClick.Invoke);
            }
        }

        private void CheckGuide()
        {
            // Recomputed on every Show, so InitNewData sees the current guide state; it is true
            // only when the step is triggered and the guider is running.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery))
            {
                if (SingletonOnce<UIGuider>.Instance.IsRunning)
                {
                    _isGuiding = true;
                    return;
                }
            }
            _isGuiding = false;
        }

        public void GuideOver()
        {
            // Clears guide mode, unsubscribes, and runs the stored callback once.
            _isGuiding = false;
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
            if (_guideOverCallback != null)
            {
                _guideOverCallback();
                _guideOverCallback = null;
            }
        }

        public void OnNotify(GuideSkipEvent message)
        {
            _isGuiding = false;
            // 回调.
            if (_ctrl == null)
            {
                if (_guideOverCallback != null)
                {
                    _guideOverCallback();
                    _guideOverCallback = null;
                }
            }
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }
        #endregion
    }
}
