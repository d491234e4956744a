/*
 * Every m_Duration seconds, switches a SkeletonGraphic to a random looping animation for as long
 * as a graphic is set.
 */
using JALDATIX.Framework;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class VipGraphic : MonoBehaviour
{
  public SkeletonGraphic m_Graphic;
  public string[] m_Animations;
  public float m_Duration = 3f;

  void Start()
  {
    StartCoroutine(Play());
  }

  /// <summary>
  /// The callback first checks that this component still exists. If so, the loaded object is
  /// parented, reset and played; if not, the loaded object is destroyed.
  /// </summary>
  void LoadGraphic()
  {
    ResourceManager.LoadVipAvatarGraphic(obj =>
    {
      if (this != null && gameObject != null)
      {
        if (obj != null)
        {
          obj.transform.SetParent(transform);
          obj.transform.Reset();
          m_Graphic = obj.GetComponent<SkeletonGraphic>();

          StartCoroutine(Play());
        }
      }
      else if (obj != null)
      {
        Destroy(obj);
      }
    });
  }

  IEnumerator Play()
  {
    while (m_Graphic != null)
    {
      yield return new WaitForSeconds(m_Duration);

      if (m_Animations != null && m_Animations.Length > 0)
      {
        // Integer Random.Range excludes its maximum, so the index runs from 0 to Length - 1.
        var index = Random.Range(0, m_Animations.Length);
        m_Graphic.AnimationState.SetAnimation(0, m_Animations[index], true);
      }
    }
  }
}
