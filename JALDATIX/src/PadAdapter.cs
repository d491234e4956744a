/*
 * On tablet devices, Start scales this object's x and y to PadScale (0.77 by default) and sets its
 * z scale to 1.
 */
using UnityEngine;

public class PadAdapter : MonoBehaviour
{
    public float  PadScale = 0.77f;

    void Start()
    {
        if (DeviceHelper.IsPad())
        {
            transform.localScale = new Vector3(PadScale, PadScale, 1);
        }
    }
}
