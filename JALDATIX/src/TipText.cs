/*
 * Tooltip bubble with down, up and left variants. Both static factories load the buff_tips prefab
 * under the UI effect layer and show it at a world point. Create first adds a modal layer whose
 * callback hides the tip, while ShowAndHide hands the instance to the caller. The _animating flag
 * blocks Show while a show or hide is running: ShowOver clears it, and HideOver destroys the
 * object. Hide picks its triggers from the type recorded by the last Show.
 */
using System;
using UnityEngine;

public class TipText : MonoBehaviour
{
    public UnityEngine.UI.Image DownImage;
    public UnityEngine.UI.Text DownText;
    public GameObject DownObj;

    public UnityEngine.UI.Image UpImage;
    public UnityEngine.UI.Text UpText;
    public GameObject UpObj;

    public UnityEngine.UI.Image LeftImage;
    public UnityEngine.UI.Text LeftText;
    public GameObject LeftObj;

    public Animator animator;
    
    /// <summary>
    /// Set by Show and Hide and cleared only by ShowOver and HideOver. While it is set, Show
    /// returns without doing anything.
    /// </summary>
    private bool _animating = false;
    
    TipType m_Type;
    
    public readonly int UpOrDownOffset = -40;
    public readonly int LeftOrRightOffset = 10;
    /// <summary>
    /// Text wider than this many units moves the bubble image; narrower text leaves the image where
    /// it is.
    /// </summary>
    public int MinNeedAjustTextWidth = 65;
  
    void Show(TipType type, string description, Vector3 worldPoint)
    {
        if (_animating)
            return;
        transform.position = worldPoint;
        // Afterwards only the object for the requested type is active, and the left object is
        // hidden again by Hide.
        DownObj.gameObject.SetActive(type.Equals(TipType.Down));
        UpObj.gameObject.SetActive(type.Equals(TipType.Up));
        LeftObj.gameObject.SetActive(type.Equals(TipType.Left));
        m_Type = type;
        switch (type)
        {
            case TipType.Down:
                DownText.text = description;
                animator.SetTrigger("down_show");
                if (DownText.preferredWidth>MinNeedAjustTextWidth)
                {
                    // With a preferred width of 120, the image x becomes 120 / 2 - 40 = 20.
                    UIUtils.SetLocalPositionX(DownImage.rectTransform, DownText.preferredWidth / 2 + UpOrDownOffset);
                }
                break;
            case TipType.Up:
                UpText.text = description;
                animator.SetTrigger("up_show");  
                if (UpText.preferredWidth>MinNeedAjustTextWidth)
                {
                    UIUtils.SetLocalPositionX(UpImage.rectTransform, UpText.preferredWidth / 2 + UpOrDownOffset);
                }
                break;
            case TipType.Left:
                LeftObj.SetActive(true);
                LeftText.text = description;
                animator.SetTrigger("left_show");
                if (LeftText.preferredWidth>MinNeedAjustTextWidth)
                {
                    // Unlike up and down, the left image moves relative to its current x: starting
                    // at 0 with a width of 120, it goes to 0 - 60 + 10 = -50.
                    UIUtils.SetLocalPositionX(LeftImage.rectTransform, LeftImage.transform.localPosition.x- LeftText.preferredWidth / 2 + LeftOrRightOffset);
                }
                break;
            default:
                break;
        }
        _animating = true;
    }

    public void ShowOver()
    {
        _animating = false;
    }

    public void Hide()
	{
        // Each branch resets the show trigger for its type before setting the hide trigger, so a
        // show still pending can't fire after the hide.
        switch (m_Type)
        {
            case TipType.Down:
                animator.ResetTrigger("down_show");
                animator.SetTrigger("down_hide");
                break;
            case TipType.Up:
                animator.ResetTrigger("up_show");
                animator.SetTrigger("up_hide");
                break;
            case TipType.Left:
                animator.ResetTrigger("left_show");
                animator.SetTrigger("left_hide");
                LeftObj.SetActive(false);
                break;
            default:
                break;
        }
        // Stays set until HideOver, so any Show on this instance during the hide is ignored.
        _animating = true;
    }

    public void HideOver()
    {
        if (gameObject != null)
        {
            GameObject.Destroy(gameObject);
        }
        _animating = false;
    }

    public static void Create(TipType type, string description, Vector3 worldPoint)
    {
        // The loads are nested, so the tip loads only after the modal layer has been parented. If
        // the effect layer is gone when the tip arrives, the tip object is destroyed.
        ResourceManager.LoadUI("Common/Prefabs/ModalLayer", (obj) =>
        {
            if (obj != null)
            {
                if (UIRoot.Instance != null && UIRoot.Instance.m_Effect != null)
                {
                    obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                    ModalLayer ModalLayer = obj.GetComponent<ModalLayer>();
                    ResourceManager.LoadUI("Common/Prefabs/buff_tips", (buff_tips) =>
                    {
                        if (buff_tips != null)
                        {
                            if (UIRoot.Instance != null && UIRoot.Instance.m_Effect != null)
                            {
                                buff_tips.transform.SetParent(UIRoot.Instance.m_Effect, false);
                                TipText script = buff_tips.GetComponent<TipText>();
                                script.Show(type, description, worldPoint);
                                // The modal layer's own callback mechanism decides when this tip's
                                // hide starts.
                                ModalLayer.CallBack = script.Hide;
                            }
                            else
                            {
                                GameObject.Destroy(buff_tips);
                            }
                        }
                    });
                }
            }
        });
    }

    public static void ShowAndHide(TipType type, string description, Vector3 worldPoint, Action<TipText> callBack)
    {
        ResourceManager.LoadUI("Common/Prefabs/buff_tips", (buff_tips) =>
        {
            if (buff_tips != null)
            {
                if (UIRoot.Instance != null && UIRoot.Instance.m_Effect != null)
                {
                    buff_tips.transform.SetParent(UIRoot.Instance.m_Effect, false);
                    TipText script = buff_tips.GetComponent<TipText>();
                    script.Show(type, description, worldPoint);
                    // The caller receives the shown instance and decides when to hide it, and a
                    // null callBack throws here.
                    callBack.Invoke(script);
                }
                else
                {
                    GameObject.Destroy(buff_tips);
                }
            }
        });
    }
}
