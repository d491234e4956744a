/*
 * Blocking layer that, on touch, runs its one-shot callback, clears it and then destroys its own
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalLayer : MonoBehaviour
{
    public System.Action CallBack;

    public void OnTouch()
    {
        if (CallBack != null)
        {
            CallBack();
            CallBack = null;
        }
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
