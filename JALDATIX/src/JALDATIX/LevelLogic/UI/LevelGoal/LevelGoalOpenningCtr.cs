/*
 * Shows the opening goal panel: it sets the animator value to 1, lets the base draw mode, goal and
 * target, then plays the target sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.LevelLogic.UI.LevelGoal
{
	public class LevelGoalOpenningCtr : LevelGoalCtrBase
	{
		public override void Show(TableLevel levelData, LevelResult levelResult, LevelGoalController ctrl)
		{
			// 1 is the opening goal animation value.
			_animShowInteger = 1;

			base.Show(levelData, levelResult, ctrl);

			SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_Target);
		}
	}
}
