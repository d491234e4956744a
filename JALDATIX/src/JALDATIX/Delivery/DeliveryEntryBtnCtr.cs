/*
 * Runs the delivery entry button. The button exists only once the unlock level is passed. It shows
 * a red dot when a new refresh day has begun since the window was last opened, or when the current
 * delivery's wait is over. While a delivery is under way, it shows an HH:MM:SS countdown. Init
 * computes the new-day flag, then replaces the timer with one that calls UpdateUi. UpdateUi
 * recomputes the status from persistent delivery storage on every call. OnClick stores the day of
 * the last open in LocalStorage, and SetIsNewDay compares against it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JALDATIX.Framework.TimerUtil;

namespace JALDATIX.Delivery
{
    public class DeliveryEntryBtnCtr : MonoBehaviour
    {
        public GameObject countDownObj;
        public Text countDownText;
        public RedPointController redPointCtrl;

        private Timer _timer;
        /// <summary>
        /// -1 means not yet read from LocalStorage; SetIsNewDay reads it only once.
        /// </summary>
        private int _lastShowDeliveryTimeId = -1;
        private bool _isNewDay = false;
        private readonly string StorageKey = "__LastShowDeliveryTime__";

        private DeliveryStatus _status = DeliveryStatus.NoDelivery;
        /// <summary>
        /// Remaining wait in hours, computed by CheckDeliveryStatus; negative once the delivery is
        /// over.
        /// </summary>
        private float _leftHours = 0;

        public void Refresh()
        {
            Init();
        }

        void Start()
        {
            // Hides the whole button while locked. OnEnable, and so Init, runs before Start on
            // first activation.
            gameObject.SetActive(DeliveryUnlocked());
        }

        void OnEnable()
        {
            Init();
        }

        void OnDisable()
        {
            _timer.Stop();
        }

        void Init()
        {
            // Hides the badge parts but still goes on. UpdateUi repeats this check on every call.
            if (!NewTimeUtils.isTimeValid || !DeliveryUnlocked())
            {
                countDownObj.SetActive(false);
                redPointCtrl.Hide();
            }
            SetIsNewDay();
            UpdateUi();
            _timer.Stop();
            _timer = Timer.Start(1, UpdateUi, true);
        }

        bool DeliveryUnlocked()
        {
            if (GameUtils.IsPassLevel(Singleton<Globals>.Instance.V.deliveryUnlockLevelId, false))
            {
                return true;
            }
            return false;
        }

        void SetIsNewDay()
        {
            if (_lastShowDeliveryTimeId == -1)
            {
                _lastShowDeliveryTimeId = LocalStorage.GetGlobalInt(StorageKey);
            }
            // Compares date integers of the refresh-data time, so a day boundary follows the
            // game's refresh time rather than the raw clock.
            var nowTimeId = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
            _isNewDay = nowTimeId > _lastShowDeliveryTimeId;
        }

        /// <summary>
        /// Remaining hours = waitHour - elapsed hours - vCnt * per-video reduction. Example:
        /// waitHour 4, elapsed 1.5 h, vCnt 2 at 0.5 h each gives 4 - 1.5 - 1 = 1.5, so Deliverying.
        /// Exactly 0 left still counts as Deliverying.
        /// </summary>
        void CheckDeliveryStatus()
        {
            var data = SingletonPersistent<StorageManager>.Instance.GetStorage().delivery;
            // A negative index means no active delivery.
            if (data.currItemIdx < 0)
            {
                _status = DeliveryStatus.NoDelivery;
                return;
            }
            var item = data.items[data.currItemIdx];
            // soldFlag 1 is set by the reward panel when a claim starts, so a claimed item no
            // longer counts.
            if (item.soldFlag == 1)
            {
                _status = DeliveryStatus.NoDelivery;
                return;
            }
            var deliveryingTime = TimeSpan.FromSeconds(NewTimeUtils.GetServerTime() - data.currGT);
            float deliveringEscapedHours = (float)deliveryingTime.TotalHours;
            float reduceHourByVideo = item.vCnt * Singleton<Globals>.Instance.V.deliveryWatchVideoReduceHours;
            _leftHours = item.waitHour - deliveringEscapedHours - reduceHourByVideo;
            if (_leftHours < 0)
            {
                _status = DeliveryStatus.DeliveryOver;
            }
            else
            {
                _status = DeliveryStatus.Deliverying;
            }
        }

        void UpdateUi()
        {
            // Stops the timer for good once the referenced UI objects are gone.
            if (redPointCtrl == null || countDownObj == null)
            {
                _timer.Stop();
                return;
            }
            if (!NewTimeUtils.isTimeValid || !DeliveryUnlocked())
            {
                countDownObj.SetActive(false);
                redPointCtrl.Hide();
                return;
            }
            CheckDeliveryStatus();
            if (_isNewDay || _status == DeliveryStatus.DeliveryOver)
            {
                redPointCtrl.Show(new RedPointData() { Type = RedPointType.Point });
            }
            else
            {
                redPointCtrl.Hide();
            }
            if (_status == DeliveryStatus.Deliverying)
            {
                countDownObj.SetActive(true);
                // Only the Hours, Minutes and Seconds parts are shown. For example, 25.5 hours
                // left becomes 1 day, 1 hour, 30 minutes and displays "01:30:00".
                var leftTime = TimeSpan.FromHours(_leftHours);
                countDownText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
            }
            else
            {
                countDownObj.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the sound and logs the click before any check, so a blocked click is still
        /// recorded.
        /// </summary>
        public void OnClick()
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_DELIVERY_OPEN);
            if (!DeliveryUnlocked())
            {
                HintText.Create(string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_upgrade_unlock), 14), transform.position);
                return;
            }
            if (!NewTimeUtils.isTimeValid)
            {
                Singleton<UIManager>.Instance.ShowNetworkMsgBox(EnumTextKey.UI_connection_commontips, EnumTextKey.common_ok, EnumTextKey.UI_connection_title1);
                // Without valid time, an active delivery guide is stopped and marked finished, and
                // the manager is told the guide is over.
                if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery) && SingletonOnce<UIGuider>.Instance.IsRunning)
                {
                    SingletonOnce<UIGuider>.Instance.StopGuide();
                    GuideUtils.FinishGuide(UIGuideStep.Delivery);
                    Singleton<DeliveryManager>.Instance.GuideOver();
                }
                return;
            }
            // Stamps today's date id, clears the new-day flag and persists it before opening. The
            // following UpdateUi then drops the red dot unless the delivery is over.
            _lastShowDeliveryTimeId = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
            _isNewDay = false;
            LocalStorage.SetGlobalInt(StorageKey, _lastShowDeliveryTimeId);
            Singleton<DeliveryManager>.Instance.Show();
            UpdateUi();
        }

        public void ShowAnim()
        {
            // Resetting first clears a pending "show" trigger so the animation plays once.
            GetComponent<Animator>().ResetTrigger("show");
            GetComponent<Animator>().SetTrigger("show");
        }

        enum DeliveryStatus
        {
            NoDelivery,
            Deliverying,
            DeliveryOver,
        }
    }
}
