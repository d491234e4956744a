/*
 * World-map hint hand used when no UIGuider guide is running; the hand is reparented here and
 * placed at the current map controller's position when one exists.
 */
using UnityEngine;
public class NotForceGuideForWorld : NotForceGuide
{
    protected override bool IsRunningGuide()
    {
        return SingletonOnce<UIGuider>.Instance && SingletonOnce<UIGuider>.Instance.IsRunning;
    }

    protected override void ShowHand(Transform hand)
    {
        Transform tf = hand;
        tf.SetParent(this.transform);
        WorldMapController mapCtrl = SingletonOnce<WorldController>.Instance.CurrentMapCtrl;
        if (mapCtrl)
        {
            tf.position = mapCtrl.transform.position;
        }
    }
}
