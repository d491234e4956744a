/*
 * Passes the name given to AnimCallback to whatever Callback delegate is assigned.
 */
using System;
using UnityEngine;

public class AnimNotifier : MonoBehaviour
{
    public Action<string> Callback;

    public void AnimCallback(string animName)
    {
        Callback?.Invoke(animName);
    }

}
