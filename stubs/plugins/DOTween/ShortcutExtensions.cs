// Stand-in for DOTween's shortcut extension methods on engine objects: a tween of one of the object's
// values that stops quietly once the object is destroyed.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, target));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, Mathf.LerpUnclamped, target));
        }

        /// <summary>Fades the image's alpha; its colour channels are left as they are.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Mathf.LerpUnclamped, target));
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(() => target.value, v => target.value = v, endValue, duration, Mathf.LerpUnclamped, target));
        }
    }
}
