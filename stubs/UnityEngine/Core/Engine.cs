// The engine stand-in's player loop, which the host and the tests drive: objects in the scenes,
// the lifecycle messages in Unity's order, coroutines, Invoke, deferred Destroy and scene loads.
// Time advances by a fixed step per frame, so a run repeats.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Unlike Unity, where deltaTime follows the real frame rate, each frame moves game time by
        /// exactly 1/30 s, so a WaitForSeconds(1) waits about 30 frames whatever the host's speed.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<CoroutineState> s_Coroutines = new List<CoroutineState>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>While true, new GameObjects are assets (views being read), outside every scene.</summary>
        public static bool CurrentAssetBuild { get; set; }
        public static int FrameCount { get; private set; }
        /// <summary>Hooks run once each frame after Update (input, tweens, web requests).</summary>
        public static event Action OnFrame;
        public static event Action OnLateFrame;

        /// <summary>Clears every object and timer: a new run of the program in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) { go.m_Destroyed = true; foreach (Component c in go.m_Components) c.m_Destroyed = true; }
            s_Objects.Clear(); s_Behaviours.Clear(); s_PendingStart.Clear(); s_Coroutines.Clear();
            s_Invokes.Clear(); s_Destroys.Clear(); s_NextFrame.Clear();
            FrameCount = 0;
            Time.Reset();
            SceneManager.Reset();
            OnFrame = null; OnLateFrame = null;
            foreach (Action a in s_ResetHooks) a();
        }
        static readonly List<Action> s_ResetHooks = new List<Action>();
        public static void AddResetHook(Action a) { s_ResetHooks.Add(a); }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        static int s_PendingIO;
        /// <summary>Counts a request on the wire (a web call): while one is pending, frames keep to
        /// real time (one step of wall-clock time each), as on a phone, so the answer arrives within
        /// the frames it would take there.</summary>
        public static void BeginIO() { System.Threading.Interlocked.Increment(ref s_PendingIO); }
        public static void EndIO() { System.Threading.Interlocked.Decrement(ref s_PendingIO); }
        static void PaceToIO(System.Diagnostics.Stopwatch frameClock)
        {
            while (s_PendingIO > 0 && frameClock.ElapsedMilliseconds < FrameStep * 1000f) System.Threading.Thread.Sleep(1);
        }

        /// <summary>Runs the given action at the start of the next frame (native callbacks, queued work).</summary>
        public static void RunNextFrame(Action a) { lock (s_NextFrame) s_NextFrame.Add(a); }

        /// <summary>Runs the given action at the start of the first frame at which the given seconds of
        /// game time have passed (the next frame for 0): it waits on the next-frame queue.</summary>
        public static void RunAfter(float seconds, Action a)
        {
            float at = Time.time + seconds;
            Action check = null;
            check = () => { if (Time.time >= at - 1e-5f) a(); else RunNextFrame(check); };
            RunNextFrame(check);
        }

        public static void Frame()
        {
            var frameClock = System.Diagnostics.Stopwatch.StartNew();
            FrameCount++;
            Time.Advance(FrameStep);
            Action[] queued;
            lock (s_NextFrame) { queued = s_NextFrame.ToArray(); s_NextFrame.Clear(); }
            foreach (Action a in queued) Safe(a);
            SceneManager.ProcessLoads();
            RunStarts();
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (IsRunning(b)) Call(b, "Update");
            OnFrame?.Invoke();
            RunInvokes();
            ResumeCoroutines(false);
            RunStarts();
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (IsRunning(b)) Call(b, "LateUpdate");
            OnLateFrame?.Invoke();
            ResumeCoroutines(true);
            Input.EndFrame();
            RunDestroys();
            PlayerPrefs.FlushIfDirty();
            PaceToIO(frameClock);
        }

        static bool IsRunning(MonoBehaviour b) { return !b.m_Destroyed && b.m_Started && b.enabled && b.gameObject.IsLive; }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour b in list)
                {
                    if (b.m_Started || b.m_Destroyed || !b.enabled || !b.gameObject.IsLive) continue;
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Unregister(GameObject go) { s_Objects.Remove(go); }
        internal static IEnumerable<GameObject> SceneRoots()
        {
            return s_Objects.Where(g => !g.m_Destroyed && g.transform.parent == null && g.m_Scene.IsValidScene).ToArray();
        }
        internal static IEnumerable<GameObject> AllSceneObjects() { return SceneRoots().SelectMany(r => r.Walk(true)); }
        public static IEnumerable<GameObject> Roots() { return SceneRoots(); }

        // ---- activation ----
        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in root.Walk(false).ToArray())
            {
                foreach (Component c in go.m_Components.ToArray()) if (go.IsLive) ActivateComponent(c);
            }
        }
        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    s_Behaviours.Add(mb);
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.m_Destroyed && c.gameObject.IsLive) Enable(mb);
            }
            else if (c is Behaviour b && b.enabled) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            if (b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = true;
            b.OnEngineEnable();
            if (b is MonoBehaviour mb)
            {
                Call(mb, "OnEnable");
                if (!mb.m_Started) s_PendingStart.Add(mb);
            }
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            b.OnEngineDisable();
            if (b is MonoBehaviour mb) Call(mb, "OnDisable");
        }
        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in root.Walk(true).ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is Behaviour b) Disable(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name + "/" + argCount);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                    if (m != null) break;
                }
                s_Methods[key] = m;
                return m;
            }
        }
        internal static object Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator e && name == "Start") StartCoroutine(b, e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }
        internal static object InvokeMethod(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, arg == null ? 0 : 1) ?? FindMethod(b.GetType(), name, 1);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }
        internal static bool SendMessage(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0);
            if (m == null) return false;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }
        /// <summary>Sends a message with one argument to every live behaviour (OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string name, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.gameObject.IsLive) SendMessage(b, name, arg);
        }
        static void Safe(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        // ---- coroutines ----
        class CoroutineState
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public IEnumerator root;
            public string methodName;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingFor;
            public float resumeAt;
            public bool atEndOfFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) return null;
            var state = new CoroutineState { owner = owner, handle = new Coroutine(), root = routine, methodName = methodName };
            state.stack.Push(routine);
            s_Coroutines.Add(state);
            Step(state);
            return state.handle;
        }

        static void Step(CoroutineState s)
        {
            s.waitingFor = null; s.atEndOfFrame = false;
            while (s.stack.Count > 0)
            {
                IEnumerator top = s.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(s); return; }
                if (s.handle.m_Done) return;
                if (!more) { s.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { s.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) { s.resumeAt = Time.time + w.m_Seconds; s.waitingFor = w; return; }
                if (y is WaitForSecondsRealtime wr) { s.resumeAt = Time.realtimeSinceStartup + wr.waitTime; s.waitingFor = wr; return; }
                if (y is WaitForEndOfFrame) { s.atEndOfFrame = true; return; }
                s.waitingFor = y;
                return;
            }
            Finish(s);
        }
        static void Finish(CoroutineState s)
        {
            s.handle.m_Done = true;
            s_Coroutines.Remove(s);
        }
        static bool Ready(CoroutineState s)
        {
            object w = s.waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= s.resumeAt - 1e-5f;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= s.resumeAt - 1e-5f;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (CoroutineState s in s_Coroutines.ToArray())
            {
                if (s.handle.m_Done || s.atEndOfFrame != endOfFrame) continue;
                if (s.owner.m_Destroyed || !s.owner.gameObject.IsLive) { Finish(s); continue; }
                if (Ready(s)) Step(s);
            }
        }
        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (CoroutineState s in s_Coroutines.ToArray())
            {
                if (s.owner != owner) continue;
                if (ReferenceEquals(s.handle, routine) || ReferenceEquals(s.root, routine) || (routine is string n && s.methodName == n)) Finish(s);
            }
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (CoroutineState s in s_Coroutines.ToArray()) if (s.owner == owner) Finish(s);
        }

        // ---- Invoke ----
        class InvokeEntry { public MonoBehaviour owner; public string method; public float at; public float repeat; }
        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = b, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == b && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return s_Invokes.Any(i => i.owner == b && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_Invokes.ToArray())
            {
                if (i.owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (Time.time < i.at - 1e-5f || !s_Invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else s_Invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0f) InvokeMethod(i.owner, i.method, null);
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }
        static void RunDestroys()
        {
            foreach (var kv in s_Destroys.ToArray())
            {
                if (Time.time < kv.Value - 1e-5f) continue;
                s_Destroys.Remove(kv);
                if (kv.Key) kv.Key.DestroyNow();
            }
        }

        /// <summary>Destroys every scene object not marked DontDestroyOnLoad (a single-mode scene load).</summary>
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject root in SceneRoots())
            {
                if (root.m_Scene.handle != Scene.DontDestroyOnLoad.handle) root.DestroyNow();
            }
        }
    }
}
