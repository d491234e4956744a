/*
 * Shows one stage slot of a level icon as hard or normal, with an optional key marker, and hides
 * it either at once or through a finish animation that calls back when done.
 */
using UnityEngine;

public class WorldLevelStageController : MonoBehaviour
{
    public Animator m_Animator;
    public GameObject m_KeyObject;
    public GameObject m_HardObject;
    public GameObject m_NormalObject;

    System.Action callback;

    public void Show(bool isHard, bool hasKey)
    {
        if (m_HardObject != null)
        {
            m_HardObject.SetActive(isHard);
        }
        if (m_NormalObject != null)
        {
            m_NormalObject.SetActive(!isHard);
        }

        if (m_KeyObject != null)
        {
            m_KeyObject.SetActive(hasKey);
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public bool HasKey
    {
        get
        {
            // Returns false when no key object is assigned, instead of failing.
            return m_KeyObject && m_KeyObject.activeSelf;
        }
    }

    public Vector3 KeyPosition
    {
        get
        {
            return m_KeyObject.transform.position;
        }
    }

    public void Hide(System.Action cb)
    {
        // With a callback, the object stays active while the fin animation plays, and OnHidden
        // later turns it off and runs the callback once. Without a callback, it is switched off
        // immediately.
        callback = cb;
        if (callback != null)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelBtnFinish, false);
            m_Animator.SetTrigger("fin");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnHidden()
    {
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
            callback = null;
        }
    }
}
