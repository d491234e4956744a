/*
 * Goal progress label for the fail screen, rewritten as rich text coloured by whether the goal was
 * reached.
 */
using UnityEngine;

public class LevelFailPrimaryTarget : LevelPrimaryTarget
{
  public Color incompletedColor = Color.red;
  public Color completedColor = Color.green;

  public void Init(GoalMode goal, int completedVal, int goalVal)
  {
    Init(goal, completedVal);
    string com = ColorUtility.ToHtmlStringRGBA(completedColor);
    string incom = ColorUtility.ToHtmlStringRGBA(incompletedColor);
    // E.g. 30 of 50 shows 30 in the incomplete colour, a slash, then 50 in the complete colour; 55
    // of 50 shows only 55 in the complete colour.
    if (completedVal < goalVal) {
      //还有没有完成的
      m_Text.text = string.Format("<color=#{0}>{1}</color>/<color=#{2}>{3}</color>", incom, completedVal, com, goalVal);
    } else {
      m_Text.text = string.Format("<color=#{0}>{1}</color>", com, completedVal);
    }
  }
}
