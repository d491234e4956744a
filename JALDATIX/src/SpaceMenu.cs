/*
 * Keeps a world-space menu facing the main camera and sized by its distance. Start gives the
 * canvas the singleton's UI camera, OnEnable orients, scales and plays the animation, and Update
 * repeats the orient and scale every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpaceMenu : MonoBehaviour
{
    public float scaleAdjust = 0.01f;
    public Animation m_AnimComp;

    public virtual void Start()
    {
        var canvas = this.GetComponent<Canvas>();
        if (canvas != null && SingletonOnce<UICameraRoot>.Instance != null)
            canvas.worldCamera = SingletonOnce<UICameraRoot>.Instance.UICamera;
    }
    private void Awake()
    {
        // Awake runs before OnEnable, so the animation is cached before OnEnable plays it.
        m_AnimComp = GetComponent<Animation>();
    }
    public void OnEnable()
    {
        // Takes on the camera's rotation instead of pointing at it, so the menu stays parallel to
        // the view.
        transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);

        float minDistance = 5f;
        float newDistance = Vector3.Distance(transform.position, Camera.main.transform.position);
        // At distance 15 this is (5 + 10 * 0.3) / 4 = 2, so the scale is 0.02 with the default
        // adjust.
        float scaleValue = (minDistance + (newDistance - minDistance) * 0.3f) / 4;
        transform.localScale = Vector3.one * scaleValue * scaleAdjust;

        if (m_AnimComp != null)
        {
            m_AnimComp.Play();
        }
    }


    public virtual void Update()
    {
        if (Camera.main == null || Camera.main.transform == null) return;

        transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);

        float minDistance = 5f;
        float newDistance = Vector3.Distance(transform.position, Camera.main.transform.position);
        float scaleValue = (minDistance + (newDistance - minDistance) * 0.3f) / 4;
        transform.localScale = Vector3.one * scaleValue * scaleAdjust;
    }

    public virtual void OnAnimFinish()
    {

    }
}
