/*
 * Hosts the delivery pop-up window and acts as the hub that its three sub-panels (choose box,
 * delivering, get reward) call back into. OnOpened wires up the panel passed as its argument
 * according to DeliveryManager's ShowingType. Later switches load a prefab only when the matching
 * controller field is null, parent it at sibling index 1 under rootObj, show it and hide the other
 * two panels. Shared state is _data, the manager's StorageDelivery, plus two flags.
 * _isShowingGetReward decides whether a reopen goes straight to the reward panel and whether
 * closing returns to the choose-box view. _gettingReward blocks closing and help while a claim
 * runs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JALDATIX.Framework.TimerUtil;

namespace JALDATIX.Delivery
{
    public class DeliveryController : UIPopWindow
    {
        /// <summary>
        /// Parent for whichever sub-panel is shown; every panel is inserted at sibling index 1 with
        /// zero local position and unit scale.
        /// </summary>
        public GameObject rootObj;
        public DeliveryChooseBoxCtr chooseBoxCtr;
        public DeliveryingCtr deliveryingCtr;
        public DeliveryGetRewardCtr getRewardCtr;
        /// <summary>
        /// Foreground image, active only while the delivering panel is the one shown.
        /// </summary>
        public Image fgImage;

        private List<BuffItem> _buffItems = new List<BuffItem>();
        private readonly float ScrollBuffUpBgShowLimit = 0.02f;
        /// <summary>
        /// Group key passed to the common help window in OnHelpInfo.
        /// </summary>
        private readonly string HelpInfoGroup = "help_delivery";

        /// <summary>
        /// Reassigned from DeliveryManager on every open, so it is null until OnOpened first runs.
        /// </summary>
        private StorageDelivery _data;
        private bool _isShowingGetReward;
        /// <summary>
        /// True from OnBeginGetReward until OnGetRewardOver or GuideOnGetReward; while set, close
        /// and help requests are ignored.
        /// </summary>
        private bool _gettingReward;

        protected override void OnOpened(object arg)
        {
            base.OnOpened(arg);
            _data = Singleton<DeliveryManager>.Instance.Data;
            // On a reopen with the reward panel active, arg is not used. OnHideBack has already
            // destroyed and nulled getRewardCtr, so ShowGetReward loads a fresh reward prefab.
            if (_isShowingGetReward)
            {
                ShowGetReward();
                return;
            }
            // arg must be the already instantiated sub-panel; InitSubObj dereferences it directly.
            var obj = arg as GameObject;
            InitSubObj(obj);
        }

        protected override void OnBtnClose()
        {
            // Closing is refused while a claim is in progress or a UI guide is running.
            if (_gettingReward || SingletonOnce<UIGuider>.Instance.IsRunning)
            {
                return;
            }
            // After only the first box is claimed (status ClaimedFirst), close sends the player
            // back to the choose-box view via DeliveryManager.Show on the next frame, instead of
            // closing.
            if (_isShowingGetReward && getRewardCtr.ShouldShowChooseBoxIfClose())
            {
                _isShowingGetReward = false;
                Timer.StartNextFrame(Singleton<DeliveryManager>.Instance.Show);
            }
            else
            {
                base.OnBtnClose();
            }
        }

        /// <summary>
        /// Destroys the reward panel on hide so the next open rebuilds it, then notifies the
        /// manager before the base hide logic.
        /// </summary>
        public override void OnHideBack()
        {
            if (_isShowingGetReward)
            {
                Destroy(getRewardCtr.gameObject);
                getRewardCtr = null;
            }
            Singleton<DeliveryManager>.Instance.OnHideOver();
            base.OnHideBack();
        }

        /// <summary>
        /// Resetting the "open" trigger before setting it clears any pending trigger, so the open
        /// animation fires once.
        /// </summary>
        private void InitSubObj(GameObject subObj)
        {
            subObj.transform.SetParent(rootObj.transform);
            subObj.transform.SetSiblingIndex(1);
            subObj.transform.localPosition = Vector3.zero;
            subObj.transform.localScale = Vector3.one;
            m_Animator.ResetTrigger("open");
            m_Animator.SetTrigger("open");

            // Each case binds the controller from subObj, shows it and hides the other two if
            // present. The bool checks are Unity's object checks, so destroyed panels count as
            // absent.
            switch (Singleton<DeliveryManager>.Instance.ShowingType)
            {
                case DeliveryManager.DeliveryShowingType.ChooseBox:
                    _isShowingGetReward = false;
                    fgImage.gameObject.SetActive(false);
                    chooseBoxCtr = subObj.GetComponent<DeliveryChooseBoxCtr>();
                    chooseBoxCtr.Show(_data, this);
                    if (deliveryingCtr)
                    {
                        deliveryingCtr.Hide();
                    }
                    if (getRewardCtr)
                    {
                        getRewardCtr.Hide();
                    }
                    break;
                case DeliveryManager.DeliveryShowingType.Deliverying:
                    _isShowingGetReward = false;
                    fgImage.gameObject.SetActive(true);
                    deliveryingCtr = subObj.GetComponent<DeliveryingCtr>();
                    // Indexes items by currItemIdx without a range check, so the manager must only
                    // choose this type when a current item exists.
                    deliveryingCtr.Show(_data.items[_data.currItemIdx], _data.currGT, this);
                    if (chooseBoxCtr)
                    {
                        chooseBoxCtr.Hide();
                    }
                    if (getRewardCtr)
                    {
                        getRewardCtr.Hide();
                    }
                    break;
                case DeliveryManager.DeliveryShowingType.GetReward:
                    _isShowingGetReward = true;
                    fgImage.gameObject.SetActive(false);
                    getRewardCtr = subObj.GetComponent<DeliveryGetRewardCtr>();
                    getRewardCtr.Show(_data.items[_data.currItemIdx], this);
                    if (chooseBoxCtr)
                    {
                        chooseBoxCtr.Hide();
                    }
                    if (deliveryingCtr)
                    {
                        deliveryingCtr.Hide();
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the choose-box prefab only when no choose-box controller exists; if one exists,
        /// only the flag is cleared.
        /// </summary>
        void ShowChooseBox()
        {
            _isShowingGetReward = false;
            if (chooseBoxCtr == null)
            {
                ResourceManager.LoadUI("delivery/Prefabs/choose_box", obj =>
                 {
                     obj.transform.SetParent(rootObj.transform);
                     obj.transform.SetSiblingIndex(1);
                     fgImage.gameObject.SetActive(false);
                     obj.transform.localPosition = Vector3.zero;
                     obj.transform.localScale = Vector3.one;
                     chooseBoxCtr = obj.GetComponent<DeliveryChooseBoxCtr>();
                     chooseBoxCtr.Show(_data, this);
                     if (deliveryingCtr)
                     {
                         deliveryingCtr.Hide();
                     }
                     if (getRewardCtr)
                     {
                         getRewardCtr.Hide();
                     }
                     m_Animator.ResetTrigger("open");
                     m_Animator.SetTrigger("open");
                 });
            }
        }

        /// <summary>
        /// Called from OnGetItem. It loads the delivering panel only if none exists and passes the
        /// item plus its start time currGT.
        /// </summary>
        void ShowDelivery()
        {
            _isShowingGetReward = false;
            if (deliveryingCtr == null)
            {
                ResourceManager.LoadUI("delivery/Prefabs/deliverying_box", obj =>
                 {
                     obj.transform.SetParent(rootObj.transform);
                     obj.transform.SetSiblingIndex(1);
                     fgImage.gameObject.SetActive(true);
                     obj.transform.localPosition = Vector3.zero;
                     obj.transform.localScale = Vector3.one;
                     deliveryingCtr = obj.GetComponent<DeliveryingCtr>();
                     deliveryingCtr.Show(_data.items[_data.currItemIdx], _data.currGT, this);
                     if (chooseBoxCtr)
                     {
                         chooseBoxCtr.Hide();
                     }
                     if (getRewardCtr)
                     {
                         getRewardCtr.Hide();
                     }
                     m_Animator.ResetTrigger("open");
                     m_Animator.SetTrigger("open");
                 });
            }
        }

        /// <summary>
        /// Also used on reopen; the load only happens when getRewardCtr is null, otherwise only the
        /// flag is set.
        /// </summary>
        public void ShowGetReward()
        {
            _isShowingGetReward = true;
            if (getRewardCtr == null)
            {
                ResourceManager.LoadUI("delivery/Prefabs/get_reward", obj =>
                {
                    obj.transform.SetParent(rootObj.transform);
                    obj.transform.SetSiblingIndex(1);
                    fgImage.gameObject.SetActive(false);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    getRewardCtr = obj.GetComponent<DeliveryGetRewardCtr>();
                    getRewardCtr.Show(_data.items[_data.currItemIdx], this);
                    if (chooseBoxCtr)
                    {
                        chooseBoxCtr.Hide();
                    }
                    if (deliveryingCtr)
                    {
                        deliveryingCtr.Hide();
                    }
                    m_Animator.ResetTrigger("open");
                    m_Animator.SetTrigger("open");
                });
            }
        }

        /// <summary>
        /// 获取当前快递物品需要的等待时间
        /// </summary>
        /// <returns></returns>
        public int GetCurrentItemWaitHour()
        {
            // Returns the current item's waitHour with any fraction dropped by the cast. Returns
            // -1 when items is null or currItemIdx is past the end.
            if (_data.items != null && _data.currItemIdx < _data.items.Count)
            {
                return (int)_data.items[_data.currItemIdx].waitHour;
            }
            return -1;
        }

        public int GetCurrentItemIdx()
        {
            return _data.currItemIdx;
        }

        #region 来自子组件的请求

        /// <summary>
        /// Called by the reward panel when a claim starts.
        /// </summary>
        public void OnBeginGetReward()
        {
            _gettingReward = true;
        }

        /// <summary>
        /// showChooseBox is true after the second box is claimed. The flag is cleared and the
        /// manager reopens the window on the next frame.
        /// </summary>
        public void OnGetRewardOver(bool showChooseBox)
        {
            _gettingReward = false;
            if (showChooseBox)
            {
                _isShowingGetReward = false;
                Timer.StartNextFrame(Singleton<DeliveryManager>.Instance.Show);
            }
        }

        /// <summary>
        /// Stamps the delivery start with the server time. The entry button later subtracts currGT
        /// from the server time, in seconds, to get elapsed hours.
        /// </summary>
        public void OnGetItem(bool showDeliverying = true)
        {
            var serverNow = NewTimeUtils.GetServerTime();
            _data.currGT = (int)serverNow;
            if (showDeliverying)
            {
                // With showDeliverying false, only the start time is recorded and the view stays
                // as it is.
                ShowDelivery();
            }
        }

        public void OnRefreshItems()
        {
            // Regenerates the item list through the manager, then redraws the choose-box panel,
            // which must already exist.
            Singleton<DeliveryManager>.Instance.InitNewData();
            chooseBoxCtr.Show(_data, this);
        }

        public void OnHelpInfo()
        {
            // Same guard as OnBtnClose.
            if (_gettingReward || SingletonOnce<UIGuider>.Instance.IsRunning)
            {
                return;
            }
            Singleton<UIManager>.Instance.ShowSubPopWindow("Common/Prefabs/common_help", null, HelpInfoGroup, null);
        }

        /// <summary>
        /// 引导流程领奖相关
        /// </summary>
        public void GuideOnGetReward()
        {
            // Guide-flow counterpart of OnGetRewardOver(true): clears both flags and reopens
            // through the manager on the next frame.
            _gettingReward = false;
            _isShowingGetReward = false;
            Timer.StartNextFrame(Singleton<DeliveryManager>.Instance.Show);
        }

        #endregion
    }
}
