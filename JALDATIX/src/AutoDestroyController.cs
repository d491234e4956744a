/*
 * Once MarkAutoDestroy is called, a coroutine destroys this GameObject after m_Duration seconds.
 */
using System.Collections;
using UnityEngine;

public class AutoDestroyController : UITopWindow
{
    public float m_Duration = 2f;

    public virtual void MarkAutoDestroy()
    {
        StartCoroutine(DelayDestroy());
    }

    IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(m_Duration);
        Destroy(gameObject);
    }
}
