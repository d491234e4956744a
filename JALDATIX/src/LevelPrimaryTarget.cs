/*
 * Shows the icon for the level's goal type (coin, dish or like), hiding the other two, and writes
 * the goal value as text. ShowAnim replays the icon's animation: for coins the main_left_coins
 * state restarts from time 0 on layer 0; for dish and like the show trigger fires. Any other goal
 * plays nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPrimaryTarget : MonoBehaviour
{
    public GameObject m_CoinObject;
    public GameObject m_DishObject;
    public GameObject m_LikeObject;
    public Text m_Text;
    protected GoalMode _mode;

    private void Start()
    {
    }

    /// <summary>
    /// 不同目标类型做初始化
    /// </summary>
    /// <param name="goal">目标类型</param>
    /// <param name="val">val</param>
    public void Init(GoalMode goal, int val)
    {
        _mode = goal;
        m_CoinObject.SetActive(goal == GoalMode.Coin);
        m_DishObject.SetActive(goal == GoalMode.Dish);
        m_LikeObject.SetActive(goal == GoalMode.Like);

        m_Text.text = val.ToString();
    }

    /// <summary>
    /// 播放顶部飞行道具动画
    /// </summary>
    public void ShowAnim()
    {
        switch (_mode)
        {
            case GoalMode.Coin:
                m_CoinObject.GetComponent<Animator>().Play("main_left_coins", 0, 0);
                break;
            case GoalMode.Dish:
                m_DishObject.GetComponent<Animator>().SetTrigger("show");
                break;
            case GoalMode.Like:
                m_LikeObject.GetComponent<Animator>().SetTrigger("show");
                break;
        }
    }
}
