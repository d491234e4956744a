/*
 * Shows the countdown while a delivery is in progress. Progress is the hours elapsed since
 * createTimestamp plus vCnt times the per-video reduction, divided by waitHour; it sets the mask
 * width and an hh:mm:ss label. Outside the guide a repeating one-second timer polls progress,
 * stops at the full wait and asks the controller to show the reward screen after the current
 * frame. Watching an ad increments vCnt and tweens the bar forward over 0.5 s, pausing polling
 * meanwhile. In guide mode the wait is cut to a few seconds, and a dialog followed by a scripted
 * DOTween sequence drives the bar before the reward screen appears.
 */
namespace JALDATIX.Delivery
{
    using JALDATIX.Framework.TimerUtil;
    using DG.Tweening;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeliveryingCtr : MonoBehaviour, IEventHandler<GuideSkipEvent>, IEventHandler<CheckRewardAdsEvent>
    {
        public Text leftTimeText;
        public Button videoBtn;
        public PropsItem item0;
        public PropsItem item1;
        public RectTransform progressMask;

        private StorageDeliveryItem _data;
        private DeliveryController _ctrl;
        private long _createTimestamp;
        private Timer _updateProgressAndVideoBtnTimer;
        /// <summary>
        /// Ensures the ad event is subscribed only once, even if Show is called again.
        /// </summary>
        private bool _isSubscribe;

        private float _defaultProgressMaskWidth;
        private bool _animatingProgress;

        public void Show(StorageDeliveryItem data, long createTimestamp, DeliveryController ctrl)
        {
            if (!_isSubscribe)
            {
                _isSubscribe = true;

                EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
            }

            _data = data;
            _ctrl = ctrl;
            _createTimestamp = createTimestamp;
            
            gameObject.SetActive(true);

            // The full mask width is captured before any progress update shrinks the mask.
            _defaultProgressMaskWidth = progressMask.sizeDelta.x;

            // Check guide.
            CheckGuide();
            
            if (_isGuiding)
            {
                // Guide mode overwrites waitHour on the item: 3 seconds / 3600 ≈ 0.00083 hours. No
                // polling timer is started.
                data.waitHour = _guideBoxTime / 3600f;
                _createTimestamp = NewTimeUtils.GetServerTime();
            }
            else
            {
                // Updates immediately so the first frame is correct, then repeats every 1.0 s.
                UpdateProgressAndVideoBtn();
                _updateProgressAndVideoBtnTimer = Timer.Start(1.0f, UpdateProgressAndVideoBtn, true);
            }
            
            UpdateUi();
        }

        public void Hide()
        {
            _updateProgressAndVideoBtnTimer.Stop();
            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            _updateProgressAndVideoBtnTimer.Stop();
            
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
            EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
        }

        private void UpdateUi()
        {
            item0.Init(_data.p0Id, _data.p0Num);
            item1.Init(_data.p1Id, _data.p1Num);

            UpdateProgressAndVideoBtn();
        }

        private void UpdateProgressAndVideoBtn()
        {
            UpdateProgress();
            UpdateVideoBtn();
        }

        private float GetPassedHours()
        {
            var delta = NewTimeUtils.GetServerTime() - _createTimestamp;
            return (float) TimeSpan.FromSeconds(delta).TotalHours;
        }

        private float GetReducedHours()
        {
            // Example: vCnt 3 with a 0.5-hour reduction gives 1.5 hours.
            return _data.vCnt * Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;
        }

        private void UpdateProgress()
        {
            if (progressMask == null || leftTimeText == null)
            {
                // Polling stops once the UI elements are gone.
                _updateProgressAndVideoBtnTimer.Stop();
                return;
            }

            // Skipped while a tween drives the display, so the two don't overwrite each other.
            if (_animatingProgress)
            {
                return;
            }

            var passedHours = GetPassedHours();
            var reducedHours = GetReducedHours();

            var totalHours = passedHours + reducedHours;

            var arriveTime = false;
            // Clamped so the bar never exceeds full width and the label shows 00:00:00. Example:
            // waitHour 6, 5.2 hours passed and 1 hour reduced gives 6.2, clamped to 6.
            if (totalHours >= _data.waitHour)
            {
                totalHours = _data.waitHour;
                arriveTime = true;
            }

            var time = TimeSpan.FromHours(_data.waitHour - totalHours);
            var process = totalHours / _data.waitHour;

            var size = progressMask.sizeDelta;
            size.x = _defaultProgressMaskWidth * process;
            progressMask.sizeDelta = size;

            leftTimeText.text = $"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";

            if (arriveTime)
            {
                // The timer is stopped first so the reward screen is requested only once.
                _updateProgressAndVideoBtnTimer.Stop();
                StartCoroutine(DelayShowGetReward(ShowGetReward));
            }
        }

        private IEnumerator DelayShowGetReward(Action callback)
        {
            yield return new WaitForEndOfFrame();
            if (callback != null)
            {
                callback();
            }
        }

        private void UpdateVideoBtn()
        {
            if (videoBtn == null)
            {
                return;
            }
            
            // Guide.
            if (_isGuiding)
            {
                // The ad button is hidden during the guide.
                videoBtn.gameObject.SetActive(false);
                return;
            }

            videoBtn.gameObject.SetActive(SingletonPersistent<AdManager>.Instance.CanShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Deliverying));
        }

        private void ShowGetReward()
        {
            _ctrl.ShowGetReward();
        }

        public void OnWatchVideo()
        {
            // Ignored while a progress tween runs.
            if (_animatingProgress)
            {
                return;
            }

            SingletonPersistent<AdManager>.Instance.ShowRewardAds(AdDefine.GameRewardVideoAdsPlace.Deliverying, (rewardId) =>
            {
                Debug.Log("Deliverying OnPlayAdsEnd refresh");

                // Update UI.
                if (this)
                {
                    UpdateVideoBtn();    
                }

                WatchVideoFinished();
            });
        }

        private void WatchVideoFinished()
        {
            // Record.
            var oldProcess = GetPassedHours() + GetReducedHours();

            // Set data.
            _data.vCnt++;
            // Adds one reduction to the current total and clamps it. Example: waitHour 4, current
            // 3.5 hours and 1-hour reduction gives 4.5, clamped to 4.
            var newTime = oldProcess + Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;
            newTime = (newTime > _data.waitHour) ? _data.waitHour : newTime;

            // Animation.
            if (this)
            {
                AnimateProgress(oldProcess, newTime);
            }
        }

        private void AnimateProgress(float fromHour, float toHour)
        {
            // Tweens t from 0 to 1 over 0.5 s and interpolates the hours; the flag blocks polling
            // and ads until the tween completes.
            _animatingProgress = true;
            var t = 0f;
            DOTween.To(() => t, (p) =>
             {
                 t = p;
                 var totalTime = Mathf.Lerp(fromHour, toHour, t);
                 AnimateProgressCallback(totalTime);
             }, 1f, 0.5f).OnComplete(() =>
             {
                 AnimateProgressOver();
             });
        }

        private void AnimateProgressCallback(float totalHours)
        {
            var time = TimeSpan.FromHours(_data.waitHour - totalHours);
            var process = totalHours / _data.waitHour;

            var size = progressMask.sizeDelta;
            size.x = _defaultProgressMaskWidth * process;
            progressMask.sizeDelta = size;

            leftTimeText.text = $"{time.Hours:D2}:{time.Minutes:D2}:{time.Seconds:D2}";
        }

        private void AnimateProgressOver()
        {
            _animatingProgress = false;
            // After the tween, real-time polling resumes only outside the guide; during the guide
            // the sequence keeps driving the display.
            if (!_isGuiding)
            {
                UpdateProgress();
            }
        }

        #region 引导.
        /// <summary>
        /// Length of the scripted guide wait, in seconds.
        /// </summary>
        private int _guideBoxTime = 3;
        private bool _isGuiding;
        private bool _dialogGuideOver;
        /// <summary>
        /// The last hours value shown in the guide, used as the start of the next tween.
        /// </summary>
        private float _lastTotalReducesHours;

        private void CheckGuide()
        {
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery))
            {
                if (SingletonOnce<UIGuider>.Instance.IsRunning)
                {
                    EventManager.Instance.Subscribe<GuideSkipEvent>(this);
                    _isGuiding = true;
                    // The guide dialog starts on the next frame. When it closes, the countdown
                    // restarts from now, a pointer is placed and the scripted progress begins.
                    Timer.StartNextFrame(() =>
                    {
                        if (SingletonOnce<UIGuider>.Instance != null)
                        {
                            SingletonOnce<UIGuider>.Instance.GuideWithDialog(50007, 1, null, false, () =>
                            {
                                _dialogGuideOver = true;
                                _createTimestamp = NewTimeUtils.GetServerTime();
                                SingletonOnce<UIGuider>.Instance.GuideDialog.Hide();
                                SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 10000, false);
                                GuideUpdateProgress();
                            });
                        }
                    });
                }
            }
        }

        public void OnNotify(GuideSkipEvent message)
        {
            // Skipping marks the dialog as done and restarts the countdown time, but does not
            // start GuideUpdateProgress.
            _dialogGuideOver = true;
            _createTimestamp = NewTimeUtils.GetServerTime();
            EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        }

        public void OnNotify(CheckRewardAdsEvent message)
        {
            UpdateVideoBtn();
        }

        private void GuideUpdateProgress()
        {
            if (progressMask == null || leftTimeText == null)
            {
                _updateProgressAndVideoBtnTimer.Stop();
                return;
            }

            // Scripted progress starts only after the dialog has ended.
            if (!_dialogGuideOver)
            {
                return;
            }

            // Converts elapsed guide seconds to hours and tweens from the last shown value.
            // Example: time 2 gives 2/3600 hours; with waitHour at 3/3600 hours the label reads
            // 00:00:01.
            Action<int> renderCallback = (time) =>
            {
                var totalHours = time / 3600.0f;
                if (_data.waitHour > totalHours)
                {
                    var t = TimeSpan.FromHours(_data.waitHour - totalHours);
                    leftTimeText.text = $"{t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}";
                }
                else
                {
                    leftTimeText.text = $"{0:D2}:{0:D2}:{0:D2}";
                }
                
                AnimateProgress(_lastTotalReducesHours, totalHours);
                _lastTotalReducesHours = totalHours;
            };

            var seq = DOTween.Sequence();
            for (var i = 0; i < _guideBoxTime; i++)
            {
                // Copies i + 1 into a local so each callback captures its own value: 1, 2 and 3.
                var time = i + 1;
                seq.AppendInterval(1.0f);
                seq.AppendCallback(() =>
                {
                    renderCallback(time);
                });
            }
            
            // A 0.7 s pause after the last tick, about 3.7 s in total, before the reward screen
            // opens.
            seq.AppendInterval(0.7f);
            seq.AppendCallback(() =>
            {
                ShowGetReward();
            });
        }
        #endregion
    }
}
