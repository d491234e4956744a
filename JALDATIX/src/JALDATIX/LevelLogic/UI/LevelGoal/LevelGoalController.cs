/*
 * Drives the level goal popup in two modes, chosen by the argument passed when it opens. Before
 * play it shows the level's goals; after play it either plays the success animation or just hides
 * the goal panel. When the popup is hidden, the mode recorded at open decides which level state
 * comes next.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALDATIX.LevelLogic.UI.LevelGoal
{
	public class LevelGoalController : UIPopWindow
	{
        public enum GoalType
        {
            ShowGoal,
            ShowComplete
        }

        public LevelGoalCtrBase levelOpenningGoalCtr;
        public VipGoalReward[] m_VipRewards;

		private TableLevel m_LevelData;
		private LevelResult m_LevelResult;

		bool m_IsShowGoal = true;

		protected override void OnOpened(object arg = null)
		{
			base.OnOpened(arg);

			int mapId = LevelManager.Instance.m_Map.mapId;
			m_LevelData = LevelManager.Instance.GetGameBehaviour().GetLevelData();
			m_LevelResult = LevelManager.Instance.GetGameBehaviour().GetLevelResult();

			// The argument must be a boxed GoalType; a null or any other type throws on this cast.
			GoalType type = (GoalType)arg;
			if(type == GoalType.ShowGoal)
			{
				m_IsShowGoal = true;
				levelOpenningGoalCtr.Show(m_LevelData, m_LevelResult, this);
            }
            else if(type == GoalType.ShowComplete)
			{
				m_IsShowGoal = false;
                //关卡目标未失败 且 是 通关成功
                if (!m_LevelResult.CheckGameTargetFalse() && m_LevelResult.IsSuccess)
                    ShowSuccess();
                else
                    levelOpenningGoalCtr.Hide();
            }
		}

        public override void OnHideBack()
		{
			Close();

			base.OnHideBack();

			// Goal mode leads to the upgraded-cooker effect state, and completion mode leads to
			// the celebration state.
			if (m_IsShowGoal)
				LevelManager.Instance.ChangeState(new LevelShowUpgradedCookerEffectState(LevelManager.Instance));
			else
				LevelManager.Instance.ChangeState(new LevelCelebrateState(LevelManager.Instance));
		}

		public void ShowColorRibbon()
		{
			LevelManager.Instance.PlayCelebrateEffect();
		}

		private void ShowSuccess()
		{
			levelOpenningGoalCtr.Hide();

			// Hides the goal panel first, then sets the animator's goal parameter to 2, the value
			// this class uses for success.
			m_Animator.SetInteger("goal", 2);
        }
    }
}
