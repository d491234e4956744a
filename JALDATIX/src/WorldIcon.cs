/*
 * Base behaviour for key or level icons, whose virtual methods destroy, show or hide the icon's
 * own game object and skip the call when that reference is null.
 */
using UnityEngine;

/// <summary>
/// Key or Level Icon
/// </summary>
public class WorldIcon : MonoBehaviour
{
    public virtual void Release()
    {
        if (gameObject != null)
            Destroy(gameObject);
    }

    public virtual void Show()
    {
        if (gameObject != null)
            gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        if (gameObject != null)
            gameObject.SetActive(false);
    }
}
