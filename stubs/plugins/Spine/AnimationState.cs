// Stand-in for the Spine runtime's AnimationState and TrackEntry: tracks of animations timed on the engine
// stand-in's clock, raising Start, Complete and End on the frame their time is reached. Nothing is posed.
using System;
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal TrackEntry m_Next;
        internal int m_SetFrame = -1;
        internal float m_Wait;
        internal bool m_Started, m_Completed;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        /// <summary>For a queued entry: the previous entry's track time at which this one starts.</summary>
        public float Delay { get; set; }
        /// <summary>Seconds this entry has played.</summary>
        public float TrackTime { get; internal set; }

        /// <summary>Raised when the entry starts playing.</summary>
        public event TrackEntryDelegate Start;
        /// <summary>Raised each time the animation reaches its end (each loop for a looping entry).</summary>
        public event TrackEntryDelegate Complete;
        /// <summary>Raised when the entry stops for good: replaced by SetAnimation, followed by the next queued entry,
        /// or a non-looping entry that completed with nothing queued after it (the track is then empty).</summary>
        public event TrackEntryDelegate End;

        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseComplete() { Complete?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); }
        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        const float Eps = 1e-5f;
        readonly SkeletonData m_Data;
        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
        readonly List<TrackEntry> m_PendingEnds = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { m_Data = data; }

        /// <summary>Plays the animation now on the track; what played there ends (End is raised on the next update).</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = m_Data.FindAnimation(animationName);
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null && current.m_Started) m_PendingEnds.Add(current);
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the last one on the track. A delay above 0 counts on the previous
        /// entry's track time; 0 or less counts from the end of the previous entry (its next loop end if it loops).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            Animation animation = m_Data.FindAnimation(animationName);
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.m_Wait = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.m_Next != null) last = last.m_Next;
            if (delay <= 0f)
            {
                float d = last.Animation.Duration;
                float end = d;
                if (last.Loop && d > 0f) end = Math.Max(1f, (float)Math.Ceiling((last.TrackTime + Eps) / d)) * d;
                delay = Math.Max(0f, end + delay);
            }
            entry.Delay = delay;
            last.m_Next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        /// <summary>Advances every track by delta seconds.</summary>
        public void Update(float delta) { Advance(delta, -1); }

        /// <summary>The engine's frame update: entries set during this frame start on the next one.</summary>
        internal void Advance(float delta, int frame)
        {
            foreach (TrackEntry e in m_PendingEnds.ToArray()) e.RaiseEnd();
            m_PendingEnds.Clear();
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                TrackEntry entry = m_Tracks[i];
                if (entry == null || entry.m_SetFrame == frame) continue;
                AdvanceEntry(i, entry, delta);
            }
        }

        void AdvanceEntry(int track, TrackEntry entry, float delta)
        {
            if (entry.m_Wait > 0f)
            {
                entry.m_Wait -= delta;
                if (entry.m_Wait > Eps) return;
                delta = Math.Max(0f, -entry.m_Wait);
                entry.m_Wait = 0f;
            }
            if (!entry.m_Started)
            {
                entry.m_Started = true;
                entry.RaiseStart();
                if (GetCurrent(track) != entry) return;
            }
            TrackEntry next = entry.m_Next;
            float before = entry.TrackTime, after = before + delta;
            entry.TrackTime = next != null ? Math.Min(after, Math.Max(before, next.Delay)) : after;
            float d = entry.Animation.Duration;
            if (entry.Loop && d > 0f)
            {
                for (int k = (int)Math.Floor((before + Eps) / d) + 1; k * d <= entry.TrackTime + Eps; k++)
                {
                    entry.RaiseComplete();
                    if (GetCurrent(track) != entry) return;
                }
            }
            else if (!entry.m_Completed && entry.TrackTime >= d - Eps)
            {
                entry.m_Completed = true;
                entry.RaiseComplete();
                if (GetCurrent(track) != entry) return;
                if (next == null)
                {
                    m_Tracks[track] = null;
                    entry.RaiseEnd();
                    return;
                }
            }
            if (next != null && after >= next.Delay - Eps)
            {
                m_Tracks[track] = next;
                entry.RaiseEnd();
                if (GetCurrent(track) == next) AdvanceEntry(track, next, Math.Max(0f, after - next.Delay));
            }
        }

        TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, m_SetFrame = UnityEngine.Time.frameCount };
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
            m_Tracks[trackIndex] = entry;
        }
    }
}
