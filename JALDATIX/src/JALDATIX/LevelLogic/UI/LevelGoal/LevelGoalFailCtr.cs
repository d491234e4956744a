/*
 * Shows the end-of-level goal panel for a failed level: it draws the same mode, goal and target
 * sections as the base and then marks which goal and which target were not reached. Show sets the
 * fail value before calling base Show so the base path uses it, then runs PlayFail once the panel
 * is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.LevelLogic.UI.LevelGoal
{
	public class LevelGoalFailCtr : LevelGoalCtrBase
	{
		/// <summary>
		/// Keeps its previous enabled state when the goal number matches no case.
		/// </summary>
		public Image goalNotFinishedImage;
		public Image targetNotFinishedImage;

		public override void Show(TableLevel levelData, LevelResult levelResult, LevelGoalController ctrl)
		{
			// 3 is the animator's fail value; AnimShow below also sets 3 directly.
			_animShowInteger = 3;

            base.Show(levelData, levelResult, ctrl);

			PlayFail();
		}

        protected override void AnimShow()
        {
            Utils.JumpToAnimation(_ctrl.m_Animator, "goal_default");
            _ctrl.m_Animator.SetInteger("goal", 3);
        }

        protected override void UpdateUiGoal()
		{
			base.UpdateUiGoal();

			GoalType type = (GoalType)_levelData.goal;
			switch (type)
			{
				case GoalType.Coin:
					{
						// Coins plus combo coins together are compared with the goal.
						goalNotFinishedImage.enabled = _levelResult.Coin + _levelResult.ComboCoin < _levelData.goalValue;
					}
					break;
				case GoalType.Plate:
					{
						// Plate goals compare dishes: with goalValue 20 and 18 dishes the mark
						// shows, with 20 dishes it does not.
						goalNotFinishedImage.enabled = _levelResult.Dish < _levelData.goalValue;
					}
					break;
				case GoalType.Like:
					{
						goalNotFinishedImage.enabled = _levelResult.Like < _levelData.goalValue;
					}
					break;
			}
		}

		protected override void UpdateUiTarget()
		{
			base.UpdateUiTarget();

			// Follows CheckGameTargetFalse directly, even when the base has hidden the target row
			// for None.
			targetNotFinishedImage.enabled = _levelResult.CheckGameTargetFalse();
		}

		private void PlayFail()
		{
			SetFailedTarget();
		}

		private void SetFailedTarget()
		{
		}
	}
}
