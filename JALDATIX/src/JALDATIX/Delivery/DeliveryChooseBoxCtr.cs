/*
 * Runs the delivery box choice panel. Show binds each on-screen box to the matching stored entry
 * and starts a once-a-second countdown to the next daily refresh. Each tick also compares the
 * stored date with the current refresh date, and asks the controller to refresh the boxes when a
 * new day has begun or the debug flag is set. Players can pay diamonds for an early refresh, and
 * picking a box stores its index in the shared data before the controller is told. A running guide
 * can point at a box and make the pick itself.
 */
using System;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Delivery
{
    public class DeliveryChooseBoxCtr : MonoBehaviour
    {
        public DeliveryBoxItem[] items;

        public Text nextRefreshTimeText;

        private DeliveryController _ctrl;

        private StorageDelivery _data;

        private Timer _nextRefreshTimeTimer;

        public bool debug;

        public void Show(StorageDelivery data, DeliveryController ctrl)
        {
            _data = data;
            _ctrl = ctrl;
            CheckGuide();
            gameObject.SetActive(true);
            for (int i = 0; i < items.Length; i++)
            {
                // Box i binds to stored entry i, so the stored list must hold at least as many
                // entries as there are boxes.
                items[i].Init(_data.items[i], this);
            }
            UpdateUi();
            
            // A repeating one-second timer; it is stopped on both Hide and OnDestroy, and before a
            // second Show starts another.
            _nextRefreshTimeTimer.Stop();
            _nextRefreshTimeTimer = Timer.Start(1, UpdateRefreshTime, true);
        }

        public void Hide()
        {
            _nextRefreshTimeTimer.Stop();
            gameObject.SetActive(false);
            // The whole panel object is deactivated and then destroyed, so a hidden panel is not
            // reused; OnDestroy stops the timer again.
            Destroy(this.gameObject);
        }

        void OnDestroy()
        {
            this._nextRefreshTimeTimer.Stop();
        }

        private void UpdateUi()
        {
            UpdateRefreshTime();
        }

        private void UpdateRefreshTime()
        {
            if (nextRefreshTimeText == null) return;

            var currServerTime = GameUtils.GetServerTimeInMilliSecond();
            var nextRefreshUTCTime = NewTimeUtils.GetNextRefreshUTCTime();
            var serverTime = NewTimeUtils.GetServerUTCDateTime();
            // The remaining time splits into hours, minutes and seconds; for example 3725 seconds
            // gives 1, 2 and 5 and shows "01:02:05".
            var deltaSeconds = (int)((nextRefreshUTCTime - serverTime).TotalSeconds);
            var hour = deltaSeconds / 3600;
            var min = deltaSeconds % 3600 / 60;
            var seconds = deltaSeconds % 60;
            nextRefreshTimeText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, seconds);

            int dateInt = NewTimeUtils.TimeToDateInt(NewTimeUtils.TimeStampToUtcDateTime((int) _data.ct));
            int refreshDataTime = NewTimeUtils.TimeToDateInt(NewTimeUtils.GetRefreshDataTime());
            // A refresh date later than the date of the stored timestamp means the daily refresh
            // is due. The debug flag forces a single refresh and is cleared so it fires only once.
            if (debug || (refreshDataTime > dateInt))
            {
                debug = false;
                _ctrl.OnRefreshItems();

                // The paid-refresh counter starts again from zero for the new day.
                _data.rf = 0;
            }
        }

        public void OnRefreshNow()
        {
            if (Singleton<DiamondManager>.Instance.GetDiamond() >= Globals.Instance.V.deliveryRefreshCost)
            {
                // The counter is pre-incremented, so the first paid refresh of a day passes "1"
                // along with the diamond cost.
                Singleton<DiamondManager>.Instance.CostDiamond(Globals.Instance.V.deliveryRefreshCost, "tvshopping_refresh", (++_data.rf).ToString());
                EventManager.Instance.Trigger<CurrencyChangedEvent>().Data(CurrencyChangedEvent.CurrencyType.Diamond).Trigger();
                _ctrl.OnRefreshItems();
                UpdateUi();
            }
            else
            {
                // With too few diamonds nothing is spent and no refresh happens.
                GameUtils.PopWindowWhenGemNotEnough();
            }
        }

        public void OnGetItem(DeliveryBoxItem item, bool showDeliverying = true)
        {
            // Boxes are matched by reference. A box that is not in the array is ignored, so no
            // index is stored, the controller is not told and nothing is logged.
            for (int i = 0; i < items.Length; i++)
            {
                if (item == items[i])
                {
                    _data.currItemIdx = i;
                    _ctrl.OnGetItem(showDeliverying);
                    Singleton<LogMan>.Instance.StartDelivery(_data.currItemIdx);
                    break;
                }
            }
        }

        private void CheckGuide()
        {
            // Guide help is given only while the delivery guide step is triggered and the guider
            // is running.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Delivery) && SingletonOnce<UIGuider>.Instance.IsRunning)
            {
                // When no box has been chosen yet, the guide points at the first box and its tap
                // presses that box's button.
                if (_data.currItemIdx < 0)
                {
                    var button = items[0].getBtn.GetComponentInChildren<Button>();
                    if (button != null && SingletonOnce<UIGuider>.Instance != null)
                    {
                        var r = button.GetComponent<RectTransform>();
                        SingletonOnce<UIGuider>.Instance.GuidePoint(r, true, () =>
                        {
                            button.onClick.Invoke();
                        });
                    }
                } 
                else if (_data.items[_data.currItemIdx].soldFlag == 1)
                {
                    // When the current box is already sold, the guide points at the second box.
                    // Its tap picks that box directly with showDeliverying false instead of going
                    // through the button, then closes the controller and finishes the delivery
                    // guide.
                    var button = items[1].getBtn.GetComponentInChildren<Button>();
                    if (button != null && SingletonOnce<UIGuider>.Instance != null)
                    {
                        var r = button.GetComponent<RectTransform>();
                        SingletonOnce<UIGuider>.Instance.GuidePoint(r, true, () =>
                        {
                            OnGetItem(items[1], false);
                            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_DeliveryOrder, false, false,
                                null, 0, true);
                            // The callback is assigned before Close is called, and the guide is
                            // stopped and marked finished only after that call.
                            _ctrl.m_CallBack = () =>
                            {
                                Singleton<DeliveryManager>.Instance.GuideOver();
                            };
                            _ctrl.Close();
                            SingletonOnce<UIGuider>.Instance.StopGuide();
                            GuideUtils.FinishGuide(UIGuideStep.Delivery);
                        });
                    }
                }
            }
        }
    }
}
