/*
 * Base for settings panels: Init does nothing, while Show and Hide toggle the panel's own
 * GameObject.
 */
using UnityEngine;

public class SettingPanelBase : MonoBehaviour
{
    public virtual void Init()
    {
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
