/*
 * Shows a sprite on the attached Image once it has loaded asynchronously from the named bundle,
 * group and resource, keeping the Image hidden until then.
 */
using System.Collections.Generic;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLoader : MonoBehaviour
{
    public string groupName;
    public string bundleName;
    public string resName;

    public Image image;
    private void Start()
    {
        image = GetComponent<Image>();
        if (image == null)
            return;

        image.enabled = false;
        BundleManager.Instance.LoadSpriteAsync(bundleName, groupName, resName,
            (obj) =>
        {
            // Unity's == reports a destroyed component as null, so a load that finishes after this
            // loader was destroyed is ignored.
            if (this == null) return;
            if (obj == null)
            {

                Debug.LogError("Load Building Effect error. res = " + resName);
                return;
            }
            image.enabled = true;
            image.sprite = obj;
        });

    }

    private void OnDestroy()
    {
        // Passes the same bundle and group names as the load.
        BundleManager.Instance.Remove(bundleName, groupName, true);
    }
}
