/*
 * Fills the in-level challenge progress panel: Show picks the normal or hard background for the
 * current level, writes the "to/target" count, sets the slider to the starting value and sets the
 * goal title. ShowOver then reveals the panel and tweens the slider from the start to the new
 * value over one second through UpdateProgress.
 */
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
   public class ChallengeInLevelWinController : MonoBehaviour
   {
      public Text titleText;
      public Image normalBgImage;
      public Image hardBgImage;
      public Text progressText;
      public Slider progressSlider;
      
      private int _target;
      private int _from;
      private int _to;
      
      public void Show(int from, int to, int target, ActivityTaskType type)
      {
         // The hard flag comes from the current world map's row for the current level id, not from
         // the arguments.
         bool isCurLevelHard =
            LevelManager.Instance.CurrentWorlMap.GetTableLevelByStageId(LevelManager.m_LevelId).IsHard();
         normalBgImage.enabled = !isCurLevelHard;
         hardBgImage.enabled = isCurLevelHard;
         _target = target;
         progressText.text = string.Format("{0}/{1}", to, target);
         _from = from;
         _to = to;
         // The slider starts at the old value while the text already shows the new one; e.g. from
         // 3, to 5, target 10 gives a slider at 0.3 and text "5/10".
         UpdateProgress(from);
         UpdateTitle();
      }
      
      private void ShowOver()
      {
         gameObject.SetActive(true);
         // iTween calls UpdateProgress by name with each interpolated value, so renaming that
         // method breaks the tween.
         iTween.ValueTo(gameObject,
            iTween.Hash("from", (float) _from, "to", (float) _to, "time", 1.0f, "onupdatetarget", gameObject,
               "onupdate", "UpdateProgress"));
      }
      
      private void UpdateProgress(float v)
      {
         if (progressSlider)
            progressSlider.value = v / _target;
      }

      /// <summary>
      /// The title uses the stored challenge task's target and the activity's current task type
      /// rather than the type passed to Show; an unlisted type leaves the title unchanged.
      /// </summary>
      private void UpdateTitle()
      {
         var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
         var taskData = TableManager.GetChallengeTaskByID(storage.activity.challenge.taskId);
         var challenge = Singleton<ActivityManager>.Instance.GetActivity(EnumActivityType.Challenge) as ActivityChallenge;
         switch (challenge.CurrTaskType)
         {
            case ActivityTaskType.ServeCustomer:
               titleText.text = string.Format(Singleton<LanguageManager>.Instance
                  .GetStringByKey(EnumTextKey.UI_challenge_goal1), taskData.target);
               break;
            case ActivityTaskType.GetCoin:
               titleText.text = string.Format(Singleton<LanguageManager>.Instance
                  .GetStringByKey(EnumTextKey.UI_challenge_goal2), taskData.target);
               break;
            case ActivityTaskType.ServeFood:
               titleText.text = string.Format(Singleton<LanguageManager>.Instance
                  .GetStringByKey(EnumTextKey.UI_challenge_goal3), taskData.target);
               break;
            case ActivityTaskType.PassLevel:
               titleText.text = string.Format(Singleton<LanguageManager>.Instance
                  .GetStringByKey(EnumTextKey.UI_challenge_goal4), taskData.target);
               break;
         }
      }
   }
}
