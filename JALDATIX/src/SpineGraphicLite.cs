/*
 * Plays animations on a SkeletonGraphic by name or by index into m_Animations, always on track 0,
 * with an optional queued follow-up.
 */
using JALDATIX.Framework;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// 简单spine组件，只能播放animations
/// 主要用户对象池。对象池拿到新实例，需要手动指定SkeletonGraphic
/// </summary>
public class SpineGraphicLite : MonoBehaviour
{
  public SkeletonGraphic m_Graphic;

  [SpineAnimation(dataField: "skeletonDataAsset")]
  public string[] m_Animations;

  public virtual void PlayAnimation(string animationName, bool isLoop, string nextAnimation, bool isNextLoop = true, float delay = 0)
  {
    if (m_Graphic != null && m_Graphic.AnimationState != null)
    {
      m_Graphic.AnimationState.SetAnimation(0, animationName, isLoop);
      if (!string.IsNullOrEmpty(nextAnimation))
      {
        m_Graphic.AnimationState.AddAnimation(0, nextAnimation, isNextLoop, delay);
      }
    }
  }

  /// <summary>
  /// index is clamped into range, so 5 with three animations plays the last one and -1 plays the
  /// first. A nextIndex outside the array queues nothing.
  /// </summary>
  public void PlayAnimationByIndex(int index, bool isLoop, int nextIndex = -1, bool isNextLoop = true, float delay = 0)
  {
    if (m_Animations != null)
    {
      index = Mathf.Max(0, Mathf.Min(index, m_Animations.Length - 1));

      string nextAnim = null;
      if (nextIndex >= 0 && nextIndex < m_Animations.Length)
      {
        nextAnim = m_Animations[nextIndex];
      }

      PlayAnimation(m_Animations[index], isLoop, nextAnim, isNextLoop, delay);
    }
  }

  /// <summary>
  /// Returns null, without clamping, when index is out of range or the array is unset.
  /// </summary>
  public string GetAnimationByIndex(int index)
  {
    if (m_Animations != null && index >= 0 && index < m_Animations.Length)
    {
      return m_Animations[index];
    }

    return null;
  }
}
