// Stand-in for Unity's Animator (with AnimatorStateInfo) and the legacy Animation component. There are no
// clips and no controller graph: parameters are held and reported, Play switches the state, and a state
// played ends at once (from the next frame on it is the current state with normalizedTime >= 1).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash, m_FullPathHash, m_TagHash;
        internal float m_NormalizedTime, m_Length, m_Speed;

        public int shortNameHash { get { return m_ShortNameHash; } }
        public int fullPathHash { get { return m_FullPathHash; } }
        public int nameHash { get { return m_FullPathHash; } }
        public int tagHash { get { return m_TagHash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return false; } }
        /// <summary>True when the name is the state's short name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPathHash || h == m_ShortNameHash;
        }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_TagHash; }
    }

    public class Animator : Behaviour
    {
        struct PendingPlay { public int layer, shortHash, fullHash; public float time; }

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly List<PendingPlay> m_Pending = new List<PendingPlay>();
        AnimatorStateInfo[] m_Layers = new AnimatorStateInfo[1];
        int m_EvalFrame = -1;

        public float speed { get; set; } = 1f;

        /// <summary>The end events a view gives this animator (its clips are art and not shipped): when
        /// an event's condition is met, the state it starts ends at once and the event's method is sent
        /// to the object on the next frame, or once its "after" seconds (the clip's length) have passed.
        /// Conditions: "enable", "trigger:NAME", "int:NAME=V", "bool:NAME=V", "state:NAME".</summary>
        public List<AnimatorEndEvent> m_EndEvents = new List<AnimatorEndEvent>();

        void Raise(string kind, int hash, string value)
        {
            foreach (AnimatorEndEvent e in m_EndEvents)
            {
                string[] parts = (e.on ?? "").Split(new[] { ':', '=' });
                if (parts[0] != kind) continue;
                if (parts.Length > 1 && StringToHash(parts[1]) != hash) continue;
                if (parts.Length > 2 && parts[2] != value) continue;
                string method = e.method;
                Engine.RunAfter(e.after, () => { if (this && isActiveAndEnabled) gameObject.SendMessage(method, SendMessageOptions.DontRequireReceiver); });
            }
        }
        internal override void OnEngineEnable() { Raise("enable", 0, null); }

        /// <summary>A stable hash of a name (CRC-32 of its UTF-8 bytes), used for states and parameters.</summary>
        public static int StringToHash(string name) { return (int)Crc32.Compute(Encoding.UTF8.GetBytes(name ?? "")); }

        static string LayerName(int layer) { return layer == 0 ? "Base Layer" : "Layer " + layer; }

        // ---- parameters ----
        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_Floats.TryGetValue(id, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; Raise("int", id, value.ToString()); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return m_Ints.TryGetValue(id, out int v) ? v : 0; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; Raise("bool", id, value ? "true" : "false"); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_Bools.TryGetValue(id, out bool v) && v; }
        /// <summary>A trigger stays set until a transition would use it; with no controller graph, until ResetTrigger.</summary>
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Bools[id] = true; Raise("trigger", id, null); }
        public void ResetTrigger(string name) { m_Bools[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { m_Bools[id] = false; }

        // ---- states ----
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            string name = stateName ?? "";
            int dot = name.LastIndexOf('.');
            int shortHash = StringToHash(dot >= 0 ? name.Substring(dot + 1) : name);
            int fullHash = StringToHash(dot >= 0 ? name : LayerName(l) + "." + name);
            Queue(l, shortHash, fullHash, normalizedTime);
            Raise("state", shortHash, null);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Queue(layer < 0 ? 0 : layer, stateNameHash, stateNameHash, normalizedTime); }

        void Queue(int layer, int shortHash, int fullHash, float time)
        {
            CatchUp();
            m_Pending.RemoveAll(p => p.layer == layer);
            m_Pending.Add(new PendingPlay { layer = layer, shortHash = shortHash, fullHash = fullHash, time = float.IsNegativeInfinity(time) ? 0f : time });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            CatchUp();
            return layerIndex >= 0 && layerIndex < m_Layers.Length ? m_Layers[layerIndex] : default(AnimatorStateInfo);
        }

        /// <summary>Resets parameters and states to their defaults.</summary>
        public void Rebind()
        {
            m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear(); m_Pending.Clear();
            m_Layers = new AnimatorStateInfo[1];
            m_EvalFrame = Engine.FrameCount;
        }

        /// <summary>Evaluates the animator now: a state played since takes effect; if time passes it also ends.</summary>
        public void Update(float deltaTime)
        {
            CatchUp();
            Evaluate(deltaTime * speed != 0f);
        }

        /// <summary>The animator is updated once each frame while active and enabled; done lazily on the next call.</summary>
        void CatchUp()
        {
            if (Engine.FrameCount <= m_EvalFrame) return;
            m_EvalFrame = Engine.FrameCount;
            if (isActiveAndEnabled) Evaluate(speed != 0f);
        }

        void Evaluate(bool timePasses)
        {
            foreach (PendingPlay p in m_Pending)
            {
                if (p.layer >= m_Layers.Length) System.Array.Resize(ref m_Layers, p.layer + 1);
                m_Layers[p.layer] = new AnimatorStateInfo { m_ShortNameHash = p.shortHash, m_FullPathHash = p.fullHash, m_NormalizedTime = p.time, m_Speed = 1f };
            }
            m_Pending.Clear();
            if (!timePasses) return;
            for (int i = 0; i < m_Layers.Length; i++)
            {
                if (m_Layers[i].m_FullPathHash != 0 && m_Layers[i].m_NormalizedTime < 1f) m_Layers[i].m_NormalizedTime = 1f;
            }
        }
    }

    [System.Serializable]
    public class AnimatorEndEvent
    {
        public string on;
        public string method;
        /// <summary>Seconds the animation lasts before the method is sent; 0 for the next frame.</summary>
        public float after;
    }

    /// <summary>The legacy Animation component: a clip played ends at once (it plays during the frame it was started).</summary>
    public sealed class Animation : Behaviour
    {
        string m_Playing;
        int m_PlayFrame = -1;

        public bool isPlaying { get { return m_Playing != null && m_PlayFrame == Engine.FrameCount && isActiveAndEnabled; } }
        public bool Play() { return Play(""); }
        public bool Play(string animation)
        {
            m_Playing = animation ?? "";
            m_PlayFrame = Engine.FrameCount;
            return true;
        }
        public bool IsPlaying(string name) { return isPlaying && m_Playing == name; }
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
    }
}
