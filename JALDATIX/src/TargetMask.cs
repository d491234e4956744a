/*
 * Dark overlay with a circular hole over a target; the hole starts at 1.5 times the target radius
 * and eases down to it in Update through SmoothDamp on the material's "_Silder" value. The
 * RectTransform overload places the hole and shows the description. If given a callback, it also
 * clamps the text inside the mask and calls the callback after the timeout. The world-point
 * overload instead runs a timed chain: show the mask, fly the level target in, fade the text in
 * and hold, fade the text and mask out, then fly the target out. At the end it removes the
 * temporary Canvas and calls the finish callback once.
 */
using System.Collections;
using JALDATIX.Framework.TimerUtil;
using UnityEngine;
using UnityEngine.UI;

public class TargetMask : MonoBehaviour
{
    public float smoothDuration = 0.2f;
    public Text m_Text;

    private Vector2 worldCenter = Vector2.zero;

    private Vector4 center = Vector4.zero;
    private Material material;
    private float _targetRadius;
    private float _currentRadius;
    private float yVelocity;

    private string _dsp;

    private LevelManager _levelMgr;

    private System.Action _onShowOver;

    private GameObject _targetObj;

    void Start()
    {

    }

    void OnDestroy()
    {
        if (material != null)
        {
            material.SetVector("_Center", Vector4.zero);
            material.SetFloat("_Silder", 0);
        }
    }

    void Update()
    {
        if (!Mathf.Approximately(_currentRadius, _targetRadius))
        {
            // SmoothDamp keeps yVelocity between frames and reaches the target in about
            // smoothDuration seconds; the material is written only when the value actually moved.
            float result = Mathf.SmoothDamp(_currentRadius, _targetRadius, ref yVelocity, smoothDuration);
            if (!Mathf.Approximately(result, _currentRadius))
            {
                _currentRadius = result;
                material.SetFloat("_Silder", _currentRadius);
            }
        }
    }

    private void Show()
    {

    }

    /// <summary>
    /// 通过ui位置引导
    /// </summary>
    /// <param name="rectTransform"></param>
    public void ChangeTarget(RectTransform rectTransform, string description, int timeout, System.Action onTimeout)
    {
        // The hole radius is half the larger side and starts at 1.5 times that, so a 100 by 100
        // button starts at 75 and shrinks to 50.
        _targetRadius = Mathf.Max(rectTransform.rect.width, rectTransform.rect.height) / 2;
        worldCenter = new Vector2(rectTransform.transform.position.x, rectTransform.transform.position.y);
        // Shifts the pivot-based position to the middle of the rect, scaled by lossyScale, to get
        // the hole centre.
        worldCenter.x += (0.5f - rectTransform.pivot.x) * rectTransform.rect.width * rectTransform.lossyScale.x;
        worldCenter.y += (0.5f - rectTransform.pivot.y) * rectTransform.rect.height * rectTransform.lossyScale.y;

        Vector2 localPos = Vector2.zero;
        localPos = transform.InverseTransformPoint(worldCenter);

        center = new Vector4(localPos.x, localPos.y, 0, 0);
        // The material is fetched only here and in BeginShowMask, so Update and OnDestroy use it
        // only after a ChangeTarget call.
        material = GetComponent<Image>().material;
        material.SetVector("_Center", center);
        _currentRadius = _targetRadius * 1.5f;
        material.SetFloat("_Silder", _currentRadius);

        _dsp = description;
        _targetObj = rectTransform.gameObject;
        Show();
        ShowText();
        if (onTimeout != null)
        {
            StartCoroutine(OnTimeout(timeout, onTimeout));
        }
    }

    public void ChangeTarget(Vector2 worldPoint, int radius, string description, int timeout, LevelManager levelMgr, System.Action onShowOver)
    {
        _dsp = description;
        // _levelMgr has to be set before BeginShowMask, which uses it to fetch the target object.
        _levelMgr = levelMgr;
        _onShowOver = onShowOver;
        BeginShowMask(worldPoint, radius, description, timeout);
    }

    void BeginShowMask(Vector2 worldPoint, int radius, string description, int timeout)
    {
        worldCenter = worldPoint;
        _targetRadius = radius;
        _currentRadius = radius * 1.5f;

        Vector3 localPos = transform.InverseTransformPoint(worldPoint);
        center = new Vector4(localPos.x, localPos.y, 0, 0);
        material = GetComponent<Image>().material;
        material.SetVector("_Center", center);
        material.SetFloat("_Silder", _currentRadius);

        GetComponent<Image>().color = new Color(0, 0, 0, 168 / 255f);
        gameObject.SetActive(true);

        // After smoothDuration the chain waits one more second and then starts the target fly-in
        // animation.
        Timer.Start(smoothDuration, ShowMaskOver);

        _targetObj = _levelMgr.GetGameBehaviour().GetTargetObj();

        // A temporary Canvas with overridden sorting order 2201 is added to the target;
        // FlyTargetOutOver removes it.
        Canvas cvs = _targetObj.AddComponent<Canvas>();
        cvs.overrideSorting = true;
        cvs.sortingOrder = 2201;

        // The text starts invisible and fades in only after the fly-in completes.
        UIUtils.SetAlpha(m_Text, 0);
    }

    void ShowMaskOver()
    {
        Timer.Start(1, BeginFlyTargetIn);
    }

    void BeginFlyTargetIn()
    {
        _levelMgr.GetGameBehaviour().PlayTargetFlyInAnim(FlyTargetInOver);
    }

    void FlyTargetInOver(int state)
    {
        ShowText();
    }

    void ShowText()
    {
        m_Text.text = _dsp;

        m_Text.transform.SetPositionY(_targetObj.transform.position.y - 100);
        // iTween moves alpha from its current value to 1 over 0.5 seconds, calling
        // TweenTextColorCallback on each step and ShowTextOver at the end by method name.
        iTween.ValueTo(gameObject, iTween.Hash("from", m_Text.color.a, "to", 1, "time", 0.5f, "onupdatetarget", gameObject, "onupdate", "TweenTextColorCallback", "oncomplete", "ShowTextOver"));
    }

    void TweenTextColorCallback(float value)
    {
        UIUtils.SetAlpha(m_Text, value);
    }

    void ShowTextOver()
    {
        Wait2Seconds();
    }

    void Wait2Seconds()
    {
        Timer.Start(1.3f, () =>
        {
            // The timer can fire after this object is destroyed, and the check stops the hide
            // sequence in that case.
            if (gameObject)
            {
                HideText();
                HideMask();

                FlyTargetOut();
            }
        });
    }

    void HideText()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", m_Text.color.a, "to", 0, "time", 0.5f, "onupdatetarget", gameObject, "onupdate", "TweenTextColorCallback", "oncomplete", "HideTextOver"));
    }

    void HideMask()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", GetComponent<Image>().color.a, "to", 0, "time", 0.5f, "onupdatetarget", gameObject, "onupdate", "TweenMaskColorCallback"));
    }

    void TweenMaskColorCallback(float value)
    {
        GetComponent<Image>().color = new Color(0f, 0f, 0, value);
    }

    void FlyTargetOut()
    {
        _levelMgr.GetGameBehaviour().PlayTargetFlyOutAnim(FlyTargetOutOver);
    }

    void FlyTargetOutOver(int state)
    {
        // Removes the Canvas added in BeginShowMask, then runs the finish callback once.
        Destroy(_targetObj.GetComponent<Canvas>());
        if (_onShowOver != null)
        {
            _onShowOver();
            _onShowOver = null;
        }
    }

    IEnumerator OnTimeout(int timeout, System.Action onTimeout)
    {
        // Clamping runs one frame after ChangeTarget, before the text rect is read.
        yield return null;
        if (m_Text != null)
        {
            var localPos = m_Text.transform.localPosition;

            Rect rt = m_Text.rectTransform.rect;
            Vector2 pivot = m_Text.rectTransform.pivot;

            var selfRT = GetComponent<RectTransform>();
            if (selfRT != null)
            {
                Vector3[] worldCorners = new Vector3[4];
                selfRT.GetLocalCorners(worldCorners);
                // Clamps the text within the mask's local corners (index 0 is bottom-left, 2 is
                // top-right), allowing for its size and pivot.
                localPos.y = Mathf.Min(worldCorners[2].y - rt.height * (1 - pivot.y), localPos.y);
                localPos.y = Mathf.Max(worldCorners[0].y + rt.height * 0.5f, localPos.y);
                localPos.x = Mathf.Max(worldCorners[0].x + rt.width * pivot.x, localPos.x);
                localPos.x = Mathf.Min(worldCorners[2].x - rt.width * (1 - pivot.x), localPos.x);
            }

            m_Text.transform.localPosition = localPos;
        }

        // The timeout is in seconds; the callback runs once afterwards unless the object is
        // destroyed first, which stops the coroutine.
        yield return new WaitForSeconds(timeout);
        if (onTimeout != null)
        {
            onTimeout();
        }
    }

    public void DestroySelf()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
