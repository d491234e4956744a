/*
 * Activates the listed Text objects while this component is enabled and deactivates them when it
 * is disabled, in edit mode too; a null array is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BindingWithText : MonoBehaviour
{
    public Text[] _texts;

    private void OnEnable()
    {
        UpdateTextActive(true);
    }

    private void OnDisable()
    {
        UpdateTextActive(false);
    }

    private void UpdateTextActive(bool active)
    {
        if (_texts == null)
        {
            return;
        }

        for (int i = 0; i < _texts.Length; i++)
        {
            _texts[i].gameObject.SetActive(active);
        }
    }
}
