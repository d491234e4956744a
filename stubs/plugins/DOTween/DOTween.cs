// Stand-in for the DOTween tweening library: tweens and sequences run over the engine stand-in's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }

    public static class DOTween
    {
        /// <summary>Tweens a value through a getter and setter; the start is read when the tween starts playing.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped, null));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }
    }

    /// <summary>A tween or sequence. It starts playing on the frame after it was made and advances by
    /// Time.deltaTime each frame; callbacks fire on the frame its time is reached.</summary>
    public abstract class Tween
    {
        internal const float Eps = 1e-5f;
        internal float m_Delay;
        internal float m_Duration;
        internal float m_Position;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnUpdate, m_OnComplete;
        internal UnityEngine.Object m_Target;
        internal bool m_HasTarget, m_Active = true, m_Playing = true, m_Started, m_Completed;
        internal bool m_Nested;
        internal int m_CreatedFrame = -1;

        /// <summary>Reads the start values, once, when the delay is over.</summary>
        internal abstract void Startup();
        /// <summary>Shows the tween at a time between 0 and its duration; returns the time really reached.</summary>
        internal abstract float Goto(float time);

        internal bool TargetGone { get { return m_HasTarget && m_Target == null; } }

        /// <summary>Moves the tween to a position on its own clock (delay included) and fires its callbacks.</summary>
        internal void SetPosition(float position)
        {
            m_Position = position;
            float time = position - m_Delay;
            if (time < -Eps) return;
            if (TargetGone) { Deactivate(); return; }
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            bool done = time >= m_Duration - Eps;
            if (!done && time < 0f) time = 0f;
            float reached = Goto(done ? m_Duration : time);
            if (!m_Active) return;
            if (reached < (done ? m_Duration : time) - Eps)
            {
                m_Position = reached + m_Delay;
                done = false;
            }
            m_OnUpdate?.Invoke();
            if (done && m_Active)
            {
                m_Completed = true;
                Deactivate();
                m_OnComplete?.Invoke();
            }
        }

        internal void Deactivate()
        {
            m_Active = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>Tweens, intervals and callbacks laid one after another on one clock.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }
        readonly List<Item> m_Items = new List<Item>();

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            if (t == null || t.m_Nested) return this;
            t.m_Nested = true;
            TweenManager.Remove(t);
            m_Items.Add(new Item { at = m_Duration, tween = t });
            m_Duration += t.m_Delay + t.m_Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null) m_Items.Add(new Item { at = m_Duration, callback = callback });
            return this;
        }

        internal override void Startup() { }

        internal override float Goto(float time)
        {
            foreach (Item item in m_Items)
            {
                if (item.at > time + Eps) continue;
                if (item.callback != null)
                {
                    if (item.fired) continue;
                    item.fired = true;
                    item.callback();
                    // A callback that pauses or kills the sequence stops it at the callback's time.
                    if (!m_Active || !m_Playing) return item.at;
                }
                else if (item.tween.m_Active && !item.tween.m_Completed)
                {
                    item.tween.SetPosition(time - item.at);
                }
            }
            return time;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        /// <summary>Waits this long before starting; in a sequence the delay is part of the tween's length.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = Math.Max(0f, delay); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.m_Active) t.m_Playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.m_Playing = false;
            return t;
        }

        /// <summary>Stops the tween for good; with complete it first jumps to its end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.m_Active) return;
            if (complete) t.SetPosition(t.m_Delay + t.m_Duration);
            t.Deactivate();
        }

        public static bool IsActive(this Tween t) { return t.m_Active; }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value of type T from the value read at start to an end value.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_Getter;
        readonly DOSetter<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        readonly T m_End;
        T m_Start;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_End = endValue;
            m_Duration = Math.Max(0f, duration);
            m_Lerp = lerp;
            m_Target = target;
            m_HasTarget = !ReferenceEquals(target, null);
        }

        internal override void Startup() { m_Start = m_Getter(); }

        internal override float Goto(float time)
        {
            float t = m_Duration <= 0f ? 1f : EaseManager.Evaluate(m_Ease, time / m_Duration);
            m_Setter(m_Lerp(m_Start, m_End, t));
            return time;
        }
    }

    /// <summary>Runs the playing tweens once a frame from the engine stand-in's OnFrame hook.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        static TweenManager()
        {
            Engine.AddResetHook(() =>
            {
                s_Tweens.Clear();
                s_Hooked = false;
            });
        }

        internal static T Add<T>(T t) where T : Tween
        {
            t.m_CreatedFrame = Time.frameCount;
            s_Tweens.Add(t);
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.OnFrame += Update;
            }
            return t;
        }

        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active || !t.m_Playing || t.m_CreatedFrame == Time.frameCount) continue;
                try
                {
                    t.SetPosition(t.m_Position + dt);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    t.Deactivate();
                }
            }
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>The eased fraction for a time fraction t; 0 and 1 map to 0 and 1.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.InSine: case Ease.InQuad: case Ease.InBack: return In(ease, t);
                case Ease.OutSine: case Ease.OutQuad: case Ease.OutBack: return 1f - In(ease, 1f - t);
                case Ease.InOutSine: case Ease.InOutQuad: case Ease.InOutBack:
                    return t < 0.5f ? In(ease, 2f * t) / 2f : 1f - In(ease, 2f - 2f * t) / 2f;
                default: return t;
            }
        }

        static float In(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: case Ease.OutSine: case Ease.InOutSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.InBack: case Ease.OutBack: case Ease.InOutBack: return t * t * (2.70158f * t - 1.70158f);
                default: return t * t;
            }
        }
    }
}
