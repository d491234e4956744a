/*
 * Fills a goal panel from one level row and its result and drives the owning popup's animator.
 * Show stores the level data, the result and the controller, activates this object, plays the show
 * animation, then redraws the mode, goal and target sections in that order. The update steps read
 * only the stored fields, so they must not run before Show has set them. Subclasses change the
 * animator value or add marks per section by overriding the virtual steps and calling base.
 */
using UnityEngine;
using UnityEngine.UI;


namespace JALDATIX.LevelLogic.UI.LevelGoal
{
	public class LevelGoalCtrBase : MonoBehaviour
	{
		/// <summary>
		/// Values match the level table's goal column, starting at 1.
		/// </summary>
		protected enum GoalType
		{
			/// <summary>
			/// Because numbering starts at 1, a goal value of 0 matches no case, so every goal icon
			/// stays hidden and goalText keeps its old text.
			/// </summary>
			Coin = 1,
			Plate,
			Like,
		}

		/// <summary>
		/// Values match the level table's target column; -1 hides the target row.
		/// </summary>
		protected enum TargetType
		{
			/// <summary>
			/// With None at -1, AllHappy is 0, NoThrow 1 and NoBurn 2; a value outside -1..2 leaves
			/// the target row shown with no icon and the previous text.
			/// </summary>
			None = -1,
			AllHappy,
			NoThrow,
			NoBurn,
		}

        [Header("Mode")]
        public GameObject modeTimeObj;
        public Text modeTimeText;
        public GameObject modeGuestObj;
        public Text modeGuestText;

        [Header("Goal")]
        public GameObject goalObj;
        public Image goalCoinImage;
        public Image goalPlateImage;
        public Image goalLikeImage;
        public Text goalText;

        [Header("Target")]
        public GameObject targetObj;
        public Image targetAllHappyImage;
        public Image targetNoBurnImage;
        public Image targetNoThrowImage;
        public Text targetText;



        /// <summary>
        /// Supplies the animator that AnimShow drives; it is null until Show runs.
        /// </summary>
        protected LevelGoalController _ctrl;
		/// <summary>
		/// Written to the animator's "goal" parameter; it stays 0 unless a subclass sets it.
		/// </summary>
		protected int _animShowInteger;
		protected TableLevel _levelData;
		protected LevelResult _levelResult;

		public virtual void Show(TableLevel levelData, LevelResult levelResult,LevelGoalController ctrl)
		{
			_levelData = levelData;
			_levelResult = levelResult;
			_ctrl = ctrl;

			gameObject.SetActive(true);

			// Sets the animator int from _animShowInteger, so subclasses set it before calling
			// base.
			AnimShow();

			UpdateUi();
		}

		protected virtual void AnimShow()
		{
            // The jump to "goal_default" happens before the integer is set, so every show starts
            // from that state rather than from wherever an earlier show left the animator.
            Utils.JumpToAnimation(_ctrl.m_Animator, "goal_default");
			_ctrl.m_Animator.SetInteger("goal", _animShowInteger);
		}

		/// <summary>
		/// Only deactivates this object and leaves the animator alone, which is why the popup's
		/// ShowSuccess sets its own "goal" value after calling Hide.
		/// </summary>
		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Each step touches only its own section's objects, so a subclass can override one step,
		/// call base to draw the defaults, and then add its marks.
		/// </summary>
		protected virtual void UpdateUi()
		{
			UpdateUiMode();
			UpdateUiGoal();
			UpdateUiTarget();
		}

		protected virtual void UpdateUiMode()
		{
			// Modes other than these two leave both mode objects as they were.
			GameMode mode = (GameMode)_levelData.mode;
			switch (mode)
			{
				case GameMode.GuestLimit:
					{
						modeTimeObj.SetActive(false);
						modeGuestObj.SetActive(true);

						// Guest mode shows the limit from the result rather than from the level
						// data.
						modeGuestText.text = _levelResult.CountLimit.ToString();
					}
					break;
				case GameMode.TimeLimit:
					{
						modeTimeObj.SetActive(true);
						modeGuestObj.SetActive(false);

                        // timeout is formatted as minutes and seconds.
                        modeTimeText.text = Utils.GetTimeString("%mm:%ss", _levelData.timeout);
					}
					break;
			}
		}

		protected virtual void UpdateUiGoal()
		{
			// All icons are cleared first so only the level's goal icon shows.
			goalCoinImage.enabled = false;
			goalPlateImage.enabled = false;
			goalLikeImage.enabled = false;

			// An int cast to the enum never throws; numbers with no case simply fall through the
			// switch.
			GoalType type = (GoalType)_levelData.goal;
			switch (type)
			{
				case GoalType.Coin:
					{
						goalCoinImage.enabled = true;
                        // The localized text is used as a format string with {0} replaced by
                        // goalValue, so a goal of 300 puts 300 into the coin sentence.
                        goalText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_goal_coins, "{0}"),
                            _levelData.goalValue);
					}
					break;
				case GoalType.Plate:
					{
						goalPlateImage.enabled = true;
                        goalText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_goal_plates, "{0}"),
                             _levelData.goalValue);
					}
					break;
				case GoalType.Like:
					{
						goalLikeImage.enabled = true;
                        goalText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_goal_likes, "{0}"),
                            _levelData.goalValue);
					}
					break;
			}
		}

		protected virtual void UpdateUiTarget()
		{
			// Target icons are cleared the same way as the goal icons, so only the matching one
			// ends up enabled.
			targetAllHappyImage.enabled = false;
			targetNoThrowImage.enabled = false;
			targetNoBurnImage.enabled = false;

			// Shown by default; only None hides it.
			targetObj.SetActive(true);

			TargetType type = (TargetType)_levelData.target;
			switch (type)
			{
				case TargetType.None:
					{
						targetObj.SetActive(false);
					}
					break;
				case TargetType.AllHappy:
					{
						targetAllHappyImage.enabled = true;
						targetText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_target_allhappy));
					}
					break;
				case TargetType.NoThrow:
					{
						targetNoThrowImage.enabled = true;
                        targetText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_target_nothrow));
                    }
					break;
				case TargetType.NoBurn:
					{
						targetNoBurnImage.enabled = true;
                        targetText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_result_target_noburn));
                    }
					break;
			}
		}
	}
}
