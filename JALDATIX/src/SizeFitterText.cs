/*
 * Every frame, including in the editor, sets this RectTransform's width and/or height to the text
 * RectTransform's sizeDelta plus padding; SetText lets callers resize at once after changing the
 * string.
 */
using UnityEngine;
using UnityEngine.UI;

//直接调sizeDelta修改宽高 不会有布局组件LayoutElement
[ExecuteInEditMode]
public class SizeFitterText : MonoBehaviour
{
    public Text m_Text;

    public bool m_FitHorizontol;
    public bool m_FitVertical;

    private RectTransform textRect;
    private RectTransform rt;

    public Vector2 padding = Vector2.zero;

    void Start()
    {
        this.rt = this.GetComponent<RectTransform>();
    }

    void Update()
    {
        this.Fit();
    }

    void Fit()
    {
        if (this.m_Text == null)
            return;

        if (textRect == null)
        {
            textRect = m_Text.GetComponent<RectTransform>();

        }

        // Axes that are not selected keep their current size.
        Vector2 size = this.rt.sizeDelta;
        if (this.m_FitVertical)
        {
            size.y = textRect.sizeDelta.y + padding.y;
        }
        if (this.m_FitHorizontol)
        {
            size.x = textRect.sizeDelta.x + padding.x;
        }
        rt.sizeDelta = size;
    }

    public void SetText(string text)
    {
        if(this.rt == null)
        {
            this.rt = this.GetComponent<RectTransform>();
        }
        this.m_Text.text = text;
        // Forcing a canvas update lets the text's rect reflect the new string before Fit reads it,
        // rather than a frame later.
        Canvas.ForceUpdateCanvases();
        this.Fit();
    }
}
