/*
 * Shows a "+coin" reward label, e.g. 30 as "+30", until OnShowEnd hides it.
 */
using UnityEngine;
using UnityEngine.UI;

/// @file LevelComboCoinController.cs
/// @details 关卡金币奖励界面

public class LevelComboCoinController : MonoBehaviour
{
  // 金币数值文本
	public Text CoinText;

  // 显示金币奖励
	public void ShowCoin(int coin)
  {
		CoinText.text = "+" + coin;
    // Turning it off and on restarts it even when already shown.
    gameObject.SetActive(false);
    gameObject.SetActive(true);
	}

  // 动画显示回调，隐藏动画物体
	public void OnShowEnd()
  {
		gameObject.SetActive(false);
	}
}
