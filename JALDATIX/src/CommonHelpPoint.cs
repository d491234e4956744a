/*
 * Page indicator dot: Show enables the light image and disables the dark one, and Hide swaps them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonHelpPoint : MonoBehaviour
{
    public Image lightImage;
    public Image darkImage;

    public void Show()
    {
        lightImage.enabled = true;
        darkImage.enabled = false;
    }

    public void Hide()
    {
        lightImage.enabled = false;
        darkImage.enabled = true;
    }
}
