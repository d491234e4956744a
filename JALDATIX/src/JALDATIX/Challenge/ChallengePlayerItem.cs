/*
 * Shows one side of the challenge: a name, a progress bar with a "progress/target" label, an
 * avatar and win or lose badges. Init stores the values, lets a subclass place and dress the
 * avatar through InitAvatar and InitAvatarObj, draws the UI and starts the idle animation.
 * UpdateProgress moves the bar, and ShowWin or ShowLose play the badge animation and then, 0.45 s
 * later, the avatar's result pose.
 */
using System;
using JALDATIX.Framework;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Challenge
{
   public class ChallengePlayerItem : MonoBehaviour
   {
      public Image progressFg;
      public Text progressText;

      public Image winImage;
      public Image loseImage;

      public Text nameText;

      public AvatarGraphicLite avatar;
      protected string _name;

      private int _progress;
      public int Progress
      {
         get { return _progress; }
      }
      
      private int _target;
      private ChallengeController _ctrl;

      protected GameObject _avatarObj;//由ChallengeController赋值
      

      private bool _isWin;

      /// <summary>
      /// Grey of about 0.46 in each channel, applied to the losing avatar's Spine colour.
      /// </summary>
      private Color DarkColor = new Color(0x76 / 255.0f, 0x76 / 255.0f, 0x76 / 255.0f);
      private MaterialPropertyBlock _mpb;
      private System.Collections.Generic.List<Renderer> _renderers;
      private void Start()
      {
      }

      /// <summary>
      /// Cleans the shared avatar pool started in Init and restores the avatar's Spine colour to
      /// white after SetDark.
      /// </summary>
      private void OnDestroy()
      {
         Singleton<AvatarPool>.Instance.Clean();
         avatar.SetSpineColor(Color.white);
      }

      public virtual void Init(int progress, int target, GameObject avatarObj, ChallengeController ctrl)
      {
         Singleton<AvatarPool>.Instance.Start();
         _avatarObj = avatarObj;
         _progress = progress;
         _target = target;
         _ctrl = ctrl;
         winImage.enabled = false;
         loseImage.enabled = false;

         InitAvatar();
         UpdateUi();
         ShowIdle();
      }

      protected virtual void InitAvatar()
      {
         InitAvatarObj();
      }

      protected virtual void InitAvatarObj()
      {
      }

      /// <summary>
      /// Only an increase animates, tweening over 0.3 s through OnUpdateProgress by name; a
      /// decrease or doAnim false jumps straight to the new value.
      /// </summary>
      public void UpdateProgress(int newProgress, bool doAnim)
      {
         if (doAnim)
         {
            if (newProgress > _progress)
               iTween.ValueTo(gameObject, iTween.Hash(
                  "from", (float) _progress,
                  "to", (float) newProgress,
                  "time", 0.3f,
                  "onupdatetarget", gameObject,
                  "onupdate", "OnUpdateProgress"));
            else
            {
               OnUpdateProgress(newProgress);
            }
         }
         else
         {
            OnUpdateProgress(newProgress);
         }
      }

      /// <summary>
      /// The fill uses the raw tweened value for smooth motion while the label shows it rounded;
      /// e.g. 6.4 of 10 gives fill 0.64 and text "6/10".
      /// </summary>
      private void OnUpdateProgress(float val)
      {
         _progress = Mathf.RoundToInt(val);
         progressFg.fillAmount = (float) val / _target;
         progressText.text = string.Format("{0}/{1}", _progress, _target);
      }

      protected virtual void UpdateUi()
      {
         nameText.text = _name;
         progressFg.fillAmount = (float) _progress / _target;
         progressText.text = string.Format("{0}/{1}", _progress, _target);
      }

      private void ShowIdle()
      {
         avatar.PlayAnimation("stand", true);
      }

      /// <summary>
      /// Hides the count label, plays the badge's "show" trigger and a cheer sound, and schedules
      /// the winning pose.
      /// </summary>
      public void ShowWin()
      {
         progressText.enabled = false;
         _isWin = true;
         winImage.GetComponent<Animator>().SetTrigger("show");

         Timer.Start(0.45f, ShowWinOrLoseImageAnimOver, false);
         SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_Cheer);
      }

      public void ShowLose()
      {
         progressText.enabled = false;
         _isWin = false;
         loseImage.GetComponent<Animator>().SetTrigger("show");
         Timer.Start(0.45f, ShowWinOrLoseImageAnimOver, false);
      }

      /// <summary>
      /// The !this check skips the pose if the item was destroyed during the 0.45 s wait. Winners
      /// also trigger this item's own Animator; losers play the fail pose and are darkened.
      /// </summary>
      private void ShowWinOrLoseImageAnimOver()
      {
         if (!this)
            return;
         
         if (_isWin)
         {
            GetComponent<Animator>().SetTrigger("show");
            avatar.PlayAnimation("pk_win", false, "pk_win_stand", true);
         }
         else
         {
            avatar.PlayAnimation("pk_fail", false, "pk_fail_stand", true);
            SetDark();
         }
      }

      private void SetDark()
      {
         avatar.SetSpineColor(DarkColor);
      }
   }
}
