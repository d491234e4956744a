/*
 * Shows a dish's cooking progress on one of three sliders: normal, red and scorch. IsRed switches
 * between normal and red. Once red is showing, a Progress value above 0.5 switches to the scorch
 * slider with a "cooked" trigger, and that slider keeps receiving values until IsRed is set again.
 */
using UnityEngine;
using UnityEngine.UI;

/// @file ColorProgressController.cs
/// @details 食物颜色过渡效果控制脚本

public class ColorProgressController : CanvasItemPositionFitter 
{
	public Slider m_Slider; // 菜品正常slider
	public Slider m_RedSlider; // 菜品过热slider
	public Slider m_ScorchSlider; // 菜品烧焦slider

	public Animator m_Animator; // 动画播放组件

	public bool animatingCooked; //  快过热的时候获取animotor动画，当前有动画播放，这个属性记录动画播放状况

	private void Start()
	{
	  // 动画播放组件如果为空
		if(m_Animator == null) {
		  // 获取动画播放组件
		  m_Animator = GetComponent<Animator>();
		}
	}

  // 检查是否是过热slider，是否在播放
  public bool IsRed {
    get {
      return m_RedSlider.gameObject.activeSelf;
    }

    // Setting this also resets animatingCooked, so a later red phase can switch to scorch again.
    set {
      // 控制烧焦slider为不显示
      m_ScorchSlider.gameObject.SetActive(false);
      // 如果是过热，则正常slider为不显示
      // 如果不是过热，则正常slider为显示
      m_Slider.gameObject.SetActive(!value);
      // 如果是过热，则过热slider为显示
      // 如果不是过热，则过热slider为不显示
      m_RedSlider.gameObject.SetActive(value);
      // 不显示动画
      animatingCooked = false;
    }
  }

  // 设置烹饪完成度
  public float Progress {
    set {
      // 如果slider弹窗不为空，并且slider弹窗正在显示为true
      if (m_Slider != null && m_Slider.gameObject.activeSelf) {
        m_Slider.value = value;
      } 
      // 如果slider弹窗为空，或者slider弹窗正在显示为false
      else {
        // 烹饪完成度大于0.5
        // 播放动画组件不为空
        if (!animatingCooked && value > 0.5f && m_Animator != null) {
          // 过热slider不显示
          m_RedSlider.gameObject.SetActive(false);
          // 烧焦slider显示
          m_ScorchSlider.gameObject.SetActive(true);
          // 播放动画
          m_Animator.SetTrigger("cooked");
          // 记录动画正在播放
          animatingCooked = true;
        }
        if (animatingCooked) {
          // 烧焦slider显示进度
          m_ScorchSlider.value = value;
        } else {
          // 过热slider显示进度
          m_RedSlider.value = value;
        }
      }
    }
  }
}
