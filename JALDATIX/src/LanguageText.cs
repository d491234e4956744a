/*
 * Keeps a Text component showing the localized string for m_RealKey and refreshes it on each
 * language change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
[RequireComponent(typeof(Text))]
public class LanguageText : MonoBehaviour, IEventHandler<LanguageChangedEvent>
{
  /// <summary>
  /// 文本的键值、
  /// </summary>
  public string m_RealKey;
  public bool UsePopup { get; set; }
  protected Text m_Text;

  /// <summary>
  /// Without a Text, the component removes itself before subscribing. Otherwise it fills the text
  /// once now and then listens, and OnDestroy unsubscribes.
  /// </summary>
  void Awake()
  {
    m_Text = GetComponent<Text>();
    if (m_Text == null)
    {
      Debug.LogError("Error: LanguageText text component NOT found. key = " + m_RealKey);
      Destroy(this);
      return;
    }
    OnNotify(null);
    EventManager.Instance.Subscribe<LanguageChangedEvent>(this);
  }

  void OnDestroy()
  {
    EventManager.Instance.Unsubscribe<LanguageChangedEvent>(this);
  }

  public void OnNotify(LanguageChangedEvent msg)
  {
    if (m_Text)
    {
      m_Text.text = Singleton<LanguageManager>.Instance.GetStringByKey(m_RealKey);
    }
  }
}
