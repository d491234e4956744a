/*
 * Moves a key icon toward a target transform with a tween and shrinks it on the way, then runs a
 * completion callback and destroys itself. Fly stores the target and callbacks and returns the
 * expected duration. OnFlyBegan later starts the motion, unless the beginFly hook returns true.
 */
using UnityEngine;
using DG.Tweening;

public class WorldFlyKeyController : MonoBehaviour
{
    public float m_Speed = 500;
    public GameObject m_KeyObject;
    public RectTransform keyRoot;
    public RectTransform guideRect;


    System.Action callback;
    System.Func<bool> beginFly;
    Transform _target;

    void Start()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelKeyFly, false);
    }

    public float Fly(Transform target, System.Func<bool> beginFly, System.Action callback)
    {
        _target = target;
        this.callback = callback;
        this.beginFly = beginFly;
        var from = transform.position;
        // Duration is distance over speed: 1000 units at the default 500 gives 2 seconds.
        return Vector3.Distance(_target.position, from) / m_Speed;
    }

    public void OnFlyBegan()
    {
        var result = false;
        if (beginFly != null)
        {
            result = beginFly.Invoke();
            beginFly = null;
        }

        // When the beginFly hook returns true, no tween starts here and FlyEnded is not called
        // from this method.
        if (!result)
        {
            var from = transform.position;
            var offset = m_KeyObject.transform.localPosition;
            var to = _target.position - offset;
            var distance = Vector3.Distance(to, from);
            var duration = distance / m_Speed;
            var t = 0f;

            DOTween.To(() => t, x =>
            {
                t = x;
                // The target is read again on each step so the key follows a moving target. The
                // key child's local offset is subtracted so that the child lands on the target,
                // not the root.
                to = _target.position - offset;
                var r = Vector3.Lerp(from, to, t);
                transform.position = r;
            }, 1.0f, duration)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    FlyEnded();
                });


            keyRoot.DOScale(new Vector3(0.3f, 0.3f, 1), duration).SetEase(Ease.InBack);
        }
    }

    void FlyEnded()
    {
        if (callback != null)
        {
            callback.Invoke();
            callback = null;
        }

        if (gameObject)
        {
            Destroy(gameObject);
        }
    }
}
