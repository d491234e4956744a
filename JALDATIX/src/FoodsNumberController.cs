/*
 * Displays a food count label; any negative number, e.g. -1, is shown as "Max".
 */
using UnityEngine;
using UnityEngine.UI;

/// @file FoodsNumberController.cs
/// @details 食物数量表格控制器

public class FoodsNumberController : CanvasItemPositionFitter 
{
	public Text m_NumberText; // 获取食物文本组件

  // 设置文本数值
  public void SetNumber(int number)
  {
    if (number >= 0) {
      m_NumberText.text = number.ToString();
    } else {
      m_NumberText.text = "Max";
    }
  }
}
