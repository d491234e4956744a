/*
 * Shows a coin-change popup: the value passed on open plays as a gain or a loss with its own text
 * and animator trigger, and PlayEnd destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// @file CoinController.cs
/// @details 金币数量修正弹窗控制器

public class CoinController : UITopWindow
{
  // 金币获得文本
  public Text m_IncText;
  // 金币减少文本
  public Text m_DecText;
  // 初始化数值
  protected override void OnOpened(object arg)
  {
    if (arg == null)
      return;

    int coins = 0;
    // An unparsable value leaves coins at 0, which plays as a gain.
    int.TryParse(arg.ToString(), out coins);
    Play(coins);
  }

  // 播放动画
  public void Play(int coins)
  {
    // 金币变化情况展示
    m_IncText.gameObject.SetActive(coins >= 0);
    m_DecText.gameObject.SetActive(coins < 0);

    // Zero counts as a gain ("+0"); a loss keeps its own sign, so -5 shows "-5".
    if (coins >= 0)
    {
      m_IncText.text = string.Format("+{0}", coins);
      if (m_Animator != null)
      {
        m_Animator.SetTrigger("add");
      }
    }
    else
    {
      m_DecText.text = coins.ToString();
      if (m_Animator != null)
      {
        m_Animator.SetTrigger("minus");
      }
    }
  }

  // 动画结束回调
  public void PlayEnd()
  {
    // 销毁
    Destroy(gameObject);
  }
}
