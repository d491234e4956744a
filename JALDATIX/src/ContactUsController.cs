/*
 * Shows the player's support conversation as a chat list and lets them send a new message with an
 * issue type and an optional email. On open it asks the server for the message history
 * (GetComplain). The reply replaces m_MsgList, ReloadScrollView fills the email field, reverses
 * the list and scrolls to its end, and Read then tells the server the history was seen, which
 * clears the unread flag and fires ReadComplainEvent. OnSend posts the typed text with device and
 * account details, and on success runs GetComplain again so the new message appears. m_MsgList is
 * shared by the list view callback and every reload.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using JALDATIX;
using JALDATIX.Framework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ContactUsController : UIPopWindow
{
    public InputField m_EmailInput;
    public InputField m_MsgInput;
    public Text m_MsgSize;
    public Text m_UserId;
    public SuperScrollView.LoopListView2 m_Slider;
    public ContactUsItemController m_Left;
    public ContactUsItemController m_Right;

    public ContactUsIssueCtr m_IssueCtr;

    /// <summary>
    /// Messages in the order the list view shows them, index 0 at the top; each successful
    /// GetComplain reply replaces the whole list.
    /// </summary>
    private List<ComplainMsg> m_MsgList = new List<ComplainMsg>();
    private List<ContactUsItemController> m_Items = new List<ContactUsItemController>();
    /// <summary>
    /// Email sent with OnSend. It is filled from a validated entry, from the stored Facebook email,
    /// or from the latest user message that carried one.
    /// </summary>
    private string m_EmailStr = "";
    /// <summary>
    /// Used only as the denominator of the character counter, e.g. "12/2000".
    /// </summary>
    private const int MAX_CONTENT_LENGTH = 2000;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // Shows the network player id, or the device's OpenUDID while that id is still 0, inside
        // the localized label.
        m_UserId.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_setting_id, "User ID: {0}"), Singleton<NetworkManager>.Instance.playerId != 0 ? Singleton<NetworkManager>.Instance.playerId.ToString() : DeviceHelper.GetOpenUDID());
        SetMsgSize(0);
        GetComplain();
        // The list is sized with whatever m_MsgList holds at this moment; ReloadScrollView resizes
        // it once the history reply arrives.
        m_Slider.InitListView(m_MsgList.Count, OnGetItemByIndex);
        m_IssueCtr.Show();
    }

    private void SetBlockerParent()
    {
        Transform blocker = transform.parent.Find("Blocker");
        blocker.SetParent(transform.GetChild(0));
        blocker.SetSiblingIndex(this.transform.childCount - 2);
    }

    /// <summary>
    /// Item provider for the looped list. An index outside the list or a null entry yields null.
    /// User messages (sourceType 0) use the "items_right" prefab and all others use "items_left".
    /// The item's ContactUsItemController is refilled from the message every time the view hands
    /// back an item.
    /// </summary>
    SuperScrollView.LoopListViewItem2 OnGetItemByIndex(SuperScrollView.LoopListView2 listView, int index)
    {
        if (index < 0 || index >= m_MsgList.Count)
        {
            return null;
        }
        ComplainMsg data = m_MsgList[index];
        if (data == null)
        {
            return null;
        }
        SuperScrollView.LoopListViewItem2 item = null;
        if (data.sourceType != 0)
        {
            item = listView.NewListViewItem("items_left");
        }
        else
        {
            item = listView.NewListViewItem("items_right");
        }

        ContactUsItemController itemScript = item.GetComponent<ContactUsItemController>();
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
        }

        itemScript.Show(data);
        return item;
    }

    public void OnInputMsgChanged()
    {
        SetMsgSize(m_MsgInput.text.Length);
    }

    private void SetMsgSize(int count)
    {
        m_MsgSize.text = string.Format("{0}/{1}", count, MAX_CONTENT_LENGTH);
    }

    public void OnInputEmailDone()
    {
        const string regexStr = @"^\s*([A-Za-z0-9_-]+(\.\w+)*@([\w-]+\.)+\w{2,})\s*$";
        Regex reg = new Regex(regexStr);
        if (reg.IsMatch(m_EmailInput.text) || m_EmailInput.text == "")
        {
            m_EmailStr = m_EmailInput.text;
        }
        else
        {
            m_EmailInput.text = "";
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_email_err, EnumTextKey.common_ok, null);
        }
    }

    /// <summary>
    /// Runs after each history reply, while m_MsgList is still in server order. The stored Facebook
    /// email is applied first, then overridden by the email of the user message nearest the end of
    /// the server list; the walk goes backwards and setEmail stops it at the first hit. The list is
    /// then reversed in place, so server order [A, B, C] shows as C, B, A, and the final move to
    /// index 2 lands on A.
    /// </summary>
    private void ReloadScrollView()
    {
        m_Items.Clear();
        bool setEmail = false;

        string email = SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbEmail;
        if (!string.IsNullOrEmpty(email))
        {
            m_EmailStr = email;
            m_EmailInput.text = m_EmailStr;
        }

        for (int i = m_MsgList.Count - 1; i >= 0; i--)
        {
            ComplainMsg msg = m_MsgList[i];
            if (msg.sourceType == 0)
            {
                if (!string.IsNullOrEmpty(msg.email))
                {
                    if (!setEmail)
                    {
                        m_EmailStr = m_MsgList[i].email;
                        m_EmailInput.text = m_EmailStr;
                        setEmail = true;
                    }
                }
            }
        }
        // An empty reply leaves the list view's count and position untouched.
        if (m_MsgList.Count > 0)
        {
            m_MsgList.Reverse();
            m_Slider.SetListItemCount(m_MsgList.Count, false);
            m_Slider.RefreshAllShownItem();
            int lastIndex = m_MsgList.Count - 1;
            m_Slider.MovePanelToItemIndex(lastIndex, 0);
        }

    }

    /// <summary>
    /// Requests the message history with the loading indicator shown, and both callbacks hide it.
    /// On success the history replaces m_MsgList, the view reloads, the message box is cleared and
    /// Read marks the history seen. A non-success errno only logs a warning.
    /// </summary>
    private void GetComplain()
    {
        C2SGetComplain request = new C2SGetComplain();
        Singleton<UIManager>.Instance.ShowIndicator();

        Singleton<NetworkManager>.Instance.Send(request,
        (obj, response) =>
        {
            Debug.Log("C2SGetComplain: Net OnFinished.");
            Singleton<UIManager>.Instance.HideIndicator();

            S2CGetComplain result = obj as S2CGetComplain;
            int errno = result.errno;
            if(errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                m_MsgList.Clear();
                m_MsgList = result.data;
                ReloadScrollView();              
                m_MsgInput.text  = "";
                Read();
            }
            else
            {
                Debug.LogWarningFormat("S2CGetComplain: error. errno = {0}, msg = {1}", errno, result.errmsg);
            }
        },
        (arg1, arg2) =>
        {
            Debug.LogWarningFormat("C2SGetComplain: error. errno = {0}, msg = {1}", arg1, arg2);
            Singleton<UIManager>.Instance.HideIndicator();
        }, null, null, false, 10);
    }

    /// <summary>
    /// Sends the typed message. An empty message shows a tip and stops, and nothing is sent when
    /// CheckNetAndNotifyOffline returns false. IAP falls back to 0 when the stored currency block
    /// is null.
    /// </summary>
    public void OnSend()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);

        string msgInput = m_MsgInput.text;
        if (string.IsNullOrEmpty(msgInput))
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_msg_tip, EnumTextKey.common_ok, null);
            return;
        }

        if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online))
        {
            Singleton<UIManager>.Instance.ShowIndicator();
            var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            C2SSendComplain request = new C2SSendComplain()
            {
                type = m_IssueCtr.CurrIssueType,
                user_message = msgInput,
                PT = DeviceHelper.GetPlatformString(),
                email = m_EmailStr,
                IAP = storage.currency != null ? storage.currency.tp : 0,
                LevelId = Singleton<BackgroundDataManager>.Instance.LastEnterLevelId.ToString(),
                FBID = storage.basic.fbId,
                FBName = storage.basic.fbName,
                DeviceModule = DeviceHelper.GetDeviceModel(),
                MemorySize = DeviceHelper.GetTotalMemory(),
                locale = Singleton<LanguageManager>.Instance.CurrentLanguageName(),
            };
            Singleton<NetworkManager>.Instance.Send(request,
            (obj, response) =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                Debug.Log("C2SSendComplain: Net OnFinished.");

                S2CSendComplain result = obj as S2CSendComplain;
                // Success refetches the history, which also clears the message box and marks it
                // read, and resets the counter to 0. Any other errno only hides the indicator.
                if (result.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    GetComplain();
                    SetMsgSize(0);
                }
            },
            (arg1, arg2) =>
            {
                // A transport failure shows a send error box, unlike GetComplain and Read, which
                // only log.
                Debug.LogWarningFormat("C2SSendComplain: error. errno = {0}, msg = {1}", arg1, arg2);
                Singleton<UIManager>.Instance.HideIndicator();

                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_contactus_send_err, EnumTextKey.common_ok, null);
            });
        }
    }

    /// <summary>
    /// Tells the server the history has been read. On success it clears the shared unread flag and
    /// fires ReadComplainEvent, which SettingPanel and SettingEntryBtn handle to refresh their red
    /// dots.
    /// </summary>
    private  void Read()
    {
        C2SReadComplain request = new C2SReadComplain();

        Singleton<NetworkManager>.Instance.Send(request,
        (obj, response) =>
        {
            Debug.Log("C2SReadComplain: Net OnFinished.");
            S2CReadComplain result = obj as S2CReadComplain;
            int errno = result.errno;
            if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage = false;
                EventManager.Instance.Trigger<ReadComplainEvent>().Data().Trigger();
            }
        },
        (arg1, arg2) =>
        {
            Debug.LogWarningFormat("C2SReadComplain: error. errno = {0}, msg = {1}", arg1, arg2);
            Singleton<UIManager>.Instance.HideIndicator();
        });
    }
}
