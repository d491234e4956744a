/*
 * Shows a message as a white, centred Text on the UI effect layer; each frame Update moves it up
 * and fades it, and it destroys itself once Duration seconds have passed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short floating message shown at a point on the effect layer; it rises, fades out and removes
/// itself.
/// </summary>
public class HintText : MonoBehaviour
{
    public const float Duration = 1.5f;
    public const float RiseSpeed = 60f;

    private Text m_Text;
    private float m_Elapsed;

    public static HintText Create(string message, Vector3 worldPosition)
    {
        var go = new GameObject("HintText", typeof(RectTransform));
        go.transform.SetParent(UIRoot.Instance.m_Effect, false);
        // Set after parenting, so the text lands on the given world point whatever the effect
        // layer's transform is.
        go.transform.position = worldPosition;
        Text text = go.AddComponent<Text>();
        text.text = message;
        text.alignment = TextAnchor.MiddleCenter;
        text.color = Color.white;
        text.raycastTarget = false;
        HintText hint = go.AddComponent<HintText>();
        hint.m_Text = text;
        return hint;
    }

    void Update()
    {
        m_Elapsed += Time.deltaTime;
        transform.localPosition += new Vector3(0f, RiseSpeed * Time.deltaTime, 0f);
        if (m_Text != null)
        {
            // Alpha falls linearly with time: at 0.75 s it is 1 - 0.75/1.5 = 0.5, and the clamp
            // holds it at 0 past Duration.
            UIUtils.SetAlpha(m_Text, Mathf.Clamp01(1f - m_Elapsed / Duration));
        }
        if (m_Elapsed >= Duration)
        {
            Destroy(gameObject);
        }
    }
}
