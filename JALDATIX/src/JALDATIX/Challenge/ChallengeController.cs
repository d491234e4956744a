/*
 * Drives the challenge popup that compares the player's progress with a bot opponent's on one
 * task. OnOpened reads the stored challenge, hands the player's avatar and a copy to the two
 * player items through Init, works out a result status, logs the open and fills the text.
 * OnShowOver then plays either the progress catch-up or the win, lose or over sequence. Touch
 * input is blocked during those animations and released by ShowAnimOver or OnDisable. Progress
 * last shown to the player is saved as local info, so each opening animates only the gain since
 * the previous one.
 */
using System;
using JALDATIX.Delivery;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
   public class ChallengeController : UIPopWindow
   {
      public ChallengePlayerItem selfItem;
      public ChallengePlayerItem oppoItem;
      public Text goalText;
      public Text resultText;
      public GameObject leftTimeObj;
      public Text leftTimeText;
      public ChallengeRewardTip rewardTip;
      public ChallengeRewardCtrl rewardCtrl;
      public GameObject playBtnObj;
      public GameObject shareBtnObj;
      public GameObject flashLightObj;
      /// <summary>
      /// Remaining challenge time, refreshed from CalcLeftTime on every tick of _leftTimeTimer,
      /// which fires once a second.
      /// </summary>
      private TimeSpan _leftTimeSpan;
      private Timer _leftTimeTimer;
      private StorageChallenge _storage;
      private TableChallengeTask _task;
      private TableChallengeBot _oppoData;
      /// <summary>
      /// Progress values the player last saw, used as the starting point of both bars before they
      /// animate to the stored values.
      /// </summary>
      private ActivityChallenge.LocalInfo _localInfo;

      private int _rewardId;
      private ActivityChallenge _challenge;

      /// <summary>
      /// Avatar objects handed to selfItem and oppoItem in Init and set to null there, after which
      /// the items hold them.
      /// </summary>
      private GameObject _selfAvatarObj;
      private GameObject _oppoAvatarObj;

      /// <summary>
      /// Set on the first OnOpened so later calls return without building the window a second time.
      /// </summary>
      private bool _opened;

      /// <summary>
      /// Becomes true once the open animation ends; OnBtnClose ignores presses until then.
      /// </summary>
      private bool _showOver;

      // 作为分享一分子需要带上的活动入口.
      public RectTransform shareTrans;

      protected override void OnOpened(object arg)
      {
         if (_opened)
            return;
         _opened = true;
         base.OnOpened(arg);
         _storage = SingletonPersistent<StorageManager>.Instance.GetStorage()
            .activity.challenge;
         // arg is expected to be the player's avatar GameObject; the opponent gets an instantiated
         // copy that its item then re-dresses.
         _selfAvatarObj = arg as GameObject;
         _oppoAvatarObj = Instantiate(_selfAvatarObj);
         resultText.gameObject.SetActive(false);

         var activity = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge);
         _challenge = activity as ActivityChallenge;
         // Init must run before the branches below: it loads _task, which the result check reads,
         // and may start the opponent item's name roll.
         Init();

         shareBtnObj.SetActive(false);

         // A zero begin time means the challenge has not started, so the clock and the challenge's
         // OnShowOver wait for the opponent's name roll to finish. The callback is assigned after
         // Init started the roll, which still works because the roll's first timer tick comes 0.1
         // s later. The cast requires oppoItem to be a ChallengeOppoItem.
         if (_storage.beginTime == 0)
         {
            ((ChallengeOppoItem) oppoItem).RandomNameCallback = () =>
            {
               _challenge.OnShowOver();
               _leftTimeSpan = _challenge.CalcLeftTime();
               UpdateLeftTime();
               if (_leftTimeSpan.TotalSeconds > 0)
                  _leftTimeTimer = Timer.Start(1.0f, UpdateLeftTime, true);
            };
         }
         else
         {
            _leftTimeSpan = _challenge.CalcLeftTime();
            if (_leftTimeSpan.TotalSeconds > 0)
               _leftTimeTimer = Timer.Start(1.0f, UpdateLeftTime, true);
            _challenge.OnShowOver();
         }

         // A positive resulted time means the challenge ended: bars jump to the stored values
         // without animation and a status is chosen. The player's check comes first, so if both
         // reached the target the result is a win; e.g. target 10, self 10, opponent 10 gives
         // RS_WIN, while self 8, opponent 9 gives RS_OVER.
         if (_storage.resultedTime > 0)
         {
            selfItem.UpdateProgress(_storage.sProgress, false);
            oppoItem.UpdateProgress(_storage.oProgress, false);

            if (_storage.sProgress == _task.target)
               _resultStatus = RS_WIN;
            else if (_storage.oProgress == _task.target)
               _resultStatus = RS_LOSE;
            else
               _resultStatus = RS_OVER;
         }

         LogOpen();
         
         UpdateUi();
      }

      /// <summary>
      /// Records which version of the dialog opened and whether it popped automatically or was
      /// clicked; the lose and over cases share ResultLoseDialogShow and differ only in the fourth
      /// value, "0" for RS_LOSE and "1" for RS_OVER.
      /// </summary>
      private void LogOpen()
      {
         string auto = _challenge.IsAutoPopUp ? "auto" : "click";
         if (_resultStatus == RS_NONE)
         {
            Singleton<LogMan>.Instance.ChallengeRecord(ActivityChallenge.LogActionEventId.NoneResultDialogShow, auto,
               _storage.taskCnt.ToString(), _storage.oppoId.ToString(), "", "");
         }
         else if (_resultStatus == RS_WIN)
         {
            Singleton<LogMan>.Instance.ChallengeRecord(
               ActivityChallenge.LogActionEventId.ResultWinDialogShow, auto, _storage.taskCnt.ToString(),
               _storage.oppoId.ToString(), "", "");
         } 
         else if (_resultStatus == RS_LOSE)
         {
            Singleton<LogMan>.Instance.ChallengeRecord(ActivityChallenge.LogActionEventId.ResultLoseDialogShow, auto,
               _storage.taskCnt.ToString(), _storage.oppoId.ToString(), 0.ToString(), "");
         } else if (_resultStatus == RS_OVER)
         {
            Singleton<LogMan>.Instance.ChallengeRecord(ActivityChallenge.LogActionEventId.ResultLoseDialogShow, auto,
               _storage.taskCnt.ToString(), _storage.oppoId.ToString(), 1.ToString(), "");
         }
      }

      /// <summary>
      /// Marks the window closable only after the base open animation completes and ShowAnim has
      /// started.
      /// </summary>
      public override void OnShowOver()
      {

         base.OnShowOver();
         ShowAnim();

         _showOver = true;
      }

      private void ShowAnim()
      {
         // An unresolved challenge animates the bars only when the stored progress differs from
         // what was last seen; the touch block lasts 0.3 s, matching the bar tween time in
         // ChallengePlayerItem.UpdateProgress.
         if (_resultStatus == RS_NONE)
         {
            if (_storage.sProgress != _localInfo.SeenSelfProgress ||
                _storage.oProgress != _localInfo.SeenOppoProgress)
            {
               UIRoot.Instance.SetTouchBlock(true);
               selfItem.UpdateProgress(_storage.sProgress, true);
               oppoItem.UpdateProgress(_storage.oProgress, true);
               Timer.Start(0.3f, ShowAnimOver);
            }

            rewardCtrl.ShowNormalAnim();
         }
         else
         {
            // Touch stays blocked until ShowResultOver reaches ShowAnimOver.
            UIRoot.Instance.SetTouchBlock(true);
            ShowResultAnim();
         }
      }

      /// <summary>
      /// For a win or loss ShowResultOver is handed to rewardCtrl, which runs it from FlyOver once
      /// the reward animation ends; RS_OVER has no reward animation, runs it at once, and both
      /// items show the losing pose.
      /// </summary>
      private void ShowResultAnim()
      {
         if (_resultStatus == RS_WIN)
         {
            rewardCtrl.ShowGetRewardAnim(true, ShowResultOver);
            selfItem.ShowWin();
            oppoItem.ShowLose();
         }
         else if (_resultStatus == RS_LOSE)
         {
            rewardCtrl.ShowGetRewardAnim(false, ShowResultOver);
            selfItem.ShowLose();
            oppoItem.ShowWin();
         }
         else
         {
            ShowResultOver();
            selfItem.ShowLose();
            oppoItem.ShowLose();
         }
      }

      private void ShowResultOver()
      {
         if (_resultStatus == RS_WIN)
         {
            // The win text is set now but stays hidden until the reward popup's callback shows it.
            resultText.text =
               Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_challenge_windesc);
            string extDesc = Localization.L("ui_common_reward_desc");
            GameUtils.ShowReward(_rewardId, "challenge_reward", extDesc,
               () =>
               {
                  resultText.gameObject.SetActive(true);
                  shareBtnObj.SetActive(false);
               });
         }
         else
         {
            resultText.gameObject.SetActive(true);
            resultText.text =
               Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_challenge_faildesc);
         }

         ShowAnimOver();
      }

      private void ShowAnimOver()
      {
         UIRoot.Instance.SetTouchBlock(false);
      }

      /// <summary>
      /// Releases the touch block in case the window is disabled mid-animation, which would
      /// otherwise leave the whole UI unresponsive.
      /// </summary>
      protected override void OnDisable()
      {
         base.OnDisable();
         UIRoot.Instance.SetTouchBlock(false);
      }

      private void OnDestroy()
      {
         _leftTimeTimer.Stop();
      }

      /// <summary>
      /// Result states set in OnOpened from the stored progress; RS_NONE means the challenge is
      /// still running.
      /// </summary>
      private const int RS_NONE = -1;
      private const int RS_WIN = 0;
      private const int RS_LOSE = 1;
      private const int RS_OVER = 2;
      private int _resultStatus = RS_NONE;

      /// <summary>
      /// Loads the task and bot rows, then starts each bar at the lower of the stored and seen
      /// progress, so a gain animates later in ShowAnim while a drop shows at once. For example,
      /// stored 7 and seen 4 starts at 4 and ShowAnim animates to 7. The current values are saved
      /// as seen immediately, so the next opening starts from 7.
      /// </summary>
      private void Init()
      {
         if (_storage == null)
            return;

         _task = TableManager.GetChallengeTaskByID(_storage.taskId);
         _oppoData = TableManager.GetChallengeBotByID(_storage.oppoId);

         _localInfo = _challenge.ReadLocalInfo();
         // With no saved local info both bars start from zero.
         if (_localInfo == null)
            _localInfo = new ActivityChallenge.LocalInfo
            {
               SeenSelfProgress = 0,
               SeenOppoProgress = 0
            };

         selfItem.Init(_storage.sProgress < _localInfo.SeenSelfProgress
               ? _storage.sProgress
               : _localInfo.SeenSelfProgress, _task.target,
            _selfAvatarObj, this);
         oppoItem.Init(_storage.oProgress < _localInfo.SeenOppoProgress
               ? _storage.oProgress
               : _localInfo.SeenOppoProgress, _task.target,
            _oppoAvatarObj, this);
         _selfAvatarObj = null;
         _oppoAvatarObj = null;
         SaveLocalInfo();


         InitReward();
      }
      
      private void SaveLocalInfo()
      {
         var info = new ActivityChallenge.LocalInfo
         {
            SeenSelfProgress = _storage.sProgress,
            SeenOppoProgress = _storage.oProgress
         };
         _challenge.SaveLocalInfo(info);
      }

      /// <summary>
      /// Help group key passed to the shared help popup in OnHelp.
      /// </summary>
      private readonly string HelpInfoGroup = "help_challenge";
      
      private void InitReward()
      {
         _rewardId = _challenge.GetRewardId();

         rewardCtrl.Init(_rewardId);
         rewardTip.Init(_rewardId);
      }

      /// <summary>
      /// Picks the goal string for the task type and inserts the target count; an unlisted type
      /// leaves goalText unchanged. The timer and play button show only while the result is
      /// RS_NONE.
      /// </summary>
      private void UpdateUi()
      {
         switch ((ActivityTaskType) _task.taskType)
         {
            case ActivityTaskType.ServeCustomer:
               goalText.text = string.Format(
                  Singleton<LanguageManager>.Instance
                     .GetStringByKey(EnumTextKey.UI_challenge_goal1),
                  _task.target);
               break;
            case ActivityTaskType.GetCoin:
               goalText.text = string.Format(
                  Singleton<LanguageManager>.Instance
                     .GetStringByKey(EnumTextKey.UI_challenge_goal2),
                  _task.target);
               break;
            case ActivityTaskType.ServeFood:
               goalText.text = string.Format(
                  Singleton<LanguageManager>.Instance
                     .GetStringByKey(EnumTextKey.UI_challenge_goal3),
                  _task.target);
               break;
            case ActivityTaskType.PassLevel:
               goalText.text = string.Format(
                  Singleton<LanguageManager>.Instance
                     .GetStringByKey(EnumTextKey.UI_challenge_goal4),
                  _task.target);
               break;
         }

         leftTimeObj.SetActive(_resultStatus == RS_NONE);
         UpdateLeftTime();

         playBtnObj.SetActive(_resultStatus == RS_NONE);
      }

      /// <summary>
      /// Also called by a repeating one-second timer; the leftTimeText check stops it from touching
      /// a destroyed label after the window is gone.
      /// </summary>
      private void UpdateLeftTime()
      {
         if (!leftTimeText)
            return;

         _leftTimeSpan = _challenge.CalcLeftTime();
         if (_leftTimeSpan < TimeSpan.Zero)
            _leftTimeSpan = TimeSpan.FromHours(1); // 给个正常值, 关闭界面时有再判断的.

         // Only the Hours, Minutes and Seconds parts of the span are shown, e.g. 1 h 5 min 9 s
         // reads "01:05:09".
         leftTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
            _leftTimeSpan.Hours,
            _leftTimeSpan.Minutes,
            _leftTimeSpan.Seconds);

         // When an unresolved challenge reaches exactly zero, the clock stops and the window
         // closes a second later; the !this check skips the close if the window was already
         // destroyed. If CanAutoPop allows it for the current island show count, m_CallBack is set
         // to pop the challenge again.
         if (_resultStatus == RS_NONE && _leftTimeSpan == TimeSpan.Zero)
         {
            _leftTimeTimer.Stop();
            Timer.Start(1.0f, () =>
            {
               if (!this)
                  return;
               Close();
               if (_challenge.CanAutoPop(Singleton<BackgroundDataManager>.Instance.IslandShowCount))
               {
                  m_CallBack = () => _challenge.PopByClick();
               }
            }, false);
         }
      }

       /// <summary>
       /// Ignores the close press until the open animation ends, and while the challenge is
       /// unresolved with no begin time.
       /// </summary>
       protected override void OnBtnClose()
      {
         if (!_showOver || (_resultStatus == RS_NONE && _storage.beginTime <= 0))
            return;

         base.OnBtnClose();

         if (_challenge.CanAutoPop(Singleton<BackgroundDataManager>.Instance.IslandShowCount))
         {
            m_CallBack = () => _challenge.PopByClick();
         }
      }

      public void ShowRewardTip()
      {
         if (_resultStatus == RS_NONE)
            rewardTip.Show();
      }

      /// <summary>
      /// OnBtnClose may return without closing, yet the play event is still logged and m_CallBack
      /// is still set: it pops the challenge again when CanAutoPop allows, otherwise it finds a
      /// level and opens its begin window.
      /// </summary>
      public void OnPlay()
      {
         OnBtnClose();
         
         Singleton<LogMan>.Instance.ChallengeRecord(ActivityChallenge.LogActionEventId.Play, _challenge.IsAutoPopUp ? "auto" : "click",
            _storage.taskCnt.ToString(), _storage.oppoId.ToString(), "", "");
         
         if (_challenge.CanAutoPop(Singleton<BackgroundDataManager>.Instance.IslandShowCount))
         {
            m_CallBack = () => _challenge.PopByClick();
         }
         else
         {
            m_CallBack = () => GameUtils.FindLevelAndPopLevelBeginUI();
         }
      }

      /// <summary>
      /// Flashes flashLightObj for 0.6 s, captures shareTrans as a texture, then opens the share
      /// dialog and passes it the texture, the share click ids, the configured challenge link and
      /// the slogan key. The dialog step is skipped if the dialog has no ShareDialogController or
      /// shareTrans is gone.
      /// </summary>
      public void OnShare()
      {
         SingletonPersistent<SoundManager>.Instance
            .PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

         flashLightObj.SetActive(true);
         Timer.Start(0.6f, () =>
         {
            if (flashLightObj)
               flashLightObj.SetActive(false);
         });
         ScreenShotUtility.GetScreenShotEx(shareTrans, (tex) =>
         {
            Singleton<UIManager>.Instance.OpenTopWindow("share/Prefabs/share_dialog", (obj) =>
            {
               ShareDialogController shareController = obj.GetComponent<ShareDialogController>();

               if (shareController != null && shareTrans != null)
               {
                  shareController.Share(tex, UIClick.UI_CLICK_SHARE_CHALLENGE_BEGIN, UIClick.UI_CLICK_SHARE_CHALLENGE_OVER, Singleton<Globals>.Instance.V.shareChallengeLink, EnumTextKey.UI_challenge_slogan2);
               }
            });
         });
      }


      #region help information
      /// <summary>
      /// Opens the shared help popup filtered to HelpInfoGroup.
      /// </summary>
      public void OnHelp()
      {
         Debug.Log("OnHelpInfo");
         var windw = Singleton<UIManager>.Instance;
         windw.ShowSubPopWindow("Common/Prefabs/common_help", null, HelpInfoGroup);
      }

      #endregion
   }
}
