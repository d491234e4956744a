/*
 * Shifts this object sideways by the safe-area offset for the chosen side, once, in Awake.
 */
using UnityEngine;

public class SafeAreaAdapter : MonoBehaviour
{
    // 适配方向
	public int direction = 1; // 1.right -1.left

    private void Awake()
    {
        Adapt();
    }

    private void Adapt()
    {
        // Only the x of the offset is used. It is added to the current local x, so the shift is
        // relative to the layout position.
        Vector2 offset = DeviceHelper.getSafeAreaOffset(direction);
        Vector3 pos = transform.localPosition;
        UIUtils.SetLocalPositionX(transform, pos.x + offset.x);
    }
}
