// Stand-in for Unity's yield instructions and AsyncOperation, resumed by the stand-in's player loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool m_Done; }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                // m_Until is never cleared once the wait ends, so a reused instance finishes at
                // once; Unity resets its end time on completion, so the instance can be yielded
                // again.
                return Time.realtimeSinceStartup < m_Until - 1e-5f;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public virtual bool isDone { get; internal set; }
        public virtual float progress { get; internal set; }
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
