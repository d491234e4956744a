/*
 * Shows a combo count by enabling one preset number object. Init first shifts the effect's sorting
 * order and hides all numbers. PlayEnd runs and clears any end callback, then destroys the object.
 */
using System;
using UnityEngine;

/// @file ComboController.cs
/// @details 连击控制脚本

public class ComboController : MonoBehaviour
{
	public GameObject[] ComboNumbers; // 显示连击文字的预制体数组
  public GameObject m_Effect; // 显示连击时候的特效

  private Action _playEndCallback;

	// 改变连击节点的层级
	public void Init(int order)
	{
    // 连击特效层级设置
    if (m_Effect != null) {
      var particleSystem = m_Effect.GetComponent<ParticleSystem>();
      // 获取渲染层级
      var renderer = particleSystem.GetComponent<Renderer>();
      // Adds to the existing order, so each Init call shifts it again.
      renderer.sortingOrder += order;
    }
    for(int i = 0; i < ComboNumbers.Length; i++) {
			ComboNumbers[i].SetActive(false);
		}
	}

	// 播放连击
	public void Play(int combo)
  {
		// Combo 2 shows element 0 and combo 3 shows element 1; a combo below 2 or past the array
		// shows nothing.
		int index = combo - 2;
		if(index >= 0 && index < ComboNumbers.Length) {
			ComboNumbers[index].SetActive(true);
    }
	}

	// 播放完成
	public void PlayEnd()
  {
    if (_playEndCallback != null) {
      _playEndCallback();
    }
    _playEndCallback = null;

		for(int i = 0; i < ComboNumbers.Length; i++) {
			ComboNumbers[i].SetActive(false);
		}

		// 销毁自己
		Destroy(gameObject);
	}
}
