/*
 * Marks an issue entry as selected by enabling its foreground image, and logs each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactUsIssueItem : MonoBehaviour
{
    public Image fgImage;

    public void Show(bool selected)
    {
        Debug.LogError(name + "Show: " + selected);
        fgImage.enabled = selected;
    }
}
