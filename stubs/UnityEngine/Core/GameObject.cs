// Stand-in for Unity's UnityEngine.GameObject: components, active state, hierarchy look-ups and
// messages. Assets (views loaded from a bundle) are GameObjects outside every scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// GameObject keeps its components in a list whose first entry is the Transform. It records its
    /// scene, none for an asset made while Engine.CurrentAssetBuild is set. It hands activation
    /// changes to Engine: SetActive compares IsLive before and after and calls Engine.Activate or
    /// Deactivate, AddComponent activates the new component when the object is live, and DestroyNow
    /// deactivates a live object before tearing it down. Look-ups skip components already marked
    /// destroyed.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Scene m_Scene;
        internal bool m_IsAsset;
        bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, Engine.CurrentAssetBuild ? Scene.None : SceneManager.s_ActiveScene)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, Scene scene)
        {
            this.name = name;
            m_Scene = scene;
            m_IsAsset = !scene.IsValidScene;
            var t = new Transform();
            Attach(t);
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any layer number is accepted here; Unity logs an error for a value outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Setting a tag that is not defined works here, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }
        public Scene scene { get { return transform.root.gameObject.m_Scene; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        /// <summary>True when the object takes part in the frame loop: active, alive and in a scene.</summary>
        internal bool IsLive { get { return activeInHierarchy && scene.IsValidScene; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool nowLive = IsLive;
            if (!wasLive && nowLive) Engine.Activate(this);
            else if (wasLive && !nowLive) Engine.Deactivate(this);
        }

        internal void SetActiveNoNotify(bool value) { m_ActiveSelf = value; }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform && m_Components.Count > 0 && m_Components[0] is Transform old)
            {
                ((Transform)c).TakeOver(old);
                m_Components[0] = c;
                old.m_Destroyed = true;
            }
            else if (c is Transform) m_Components.Insert(0, c);
            else m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r != null && GetComponent(r) == null) AddComponent(r);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type) && transform.GetType() == type) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            ApplyDefaultReferences(c);
            Attach(c);
            c.OnAttached();
            if (IsLive) Engine.ActivateComponent(c);
            return c;
        }

        static readonly Dictionary<Type, Dictionary<string, object>> s_DefaultReferences = new Dictionary<Type, Dictionary<string, object>>();

        /// <summary>A script's default reference (set on the script asset in the editor): each
        /// component of that script made by AddComponent starts with the field holding the value.</summary>
        public static void SetDefaultReference(Type script, string field, object value)
        {
            if (s_DefaultReferences.Count == 0) Engine.AddResetHook(s_DefaultReferences.Clear);
            if (!s_DefaultReferences.TryGetValue(script, out var fields)) s_DefaultReferences[script] = fields = new Dictionary<string, object>();
            fields[field] = value;
        }

        static void ApplyDefaultReferences(Component c)
        {
            if (!s_DefaultReferences.TryGetValue(c.GetType(), out var fields)) return;
            foreach (var kv in fields) c.GetType().GetField(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(c, kv.Value);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return (Component)Walk(includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive branches only when asked.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.m_Children.ToArray())
            {
                foreach (GameObject g in child.gameObject.Walk(includeInactive)) yield return g;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.m_Destroyed) received |= Engine.SendMessage(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored and each object is sent the message with
            // DontRequireReceiver, so nothing is logged when no component receives it, unlike
            // Unity with RequireReceiver.
            foreach (GameObject g in Walk(false).ToArray()) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            bool path = name.Contains("/");
            foreach (GameObject root in Engine.SceneRoots())
            {
                if (!root.activeInHierarchy) continue;
                if (path)
                {
                    string p = name.StartsWith("/") ? name.Substring(1) : name;
                    int slash = p.IndexOf('/');
                    if (p.Substring(0, slash) != root.name) continue;
                    Transform t = root.transform.Find(p.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    foreach (GameObject g in root.Walk(false)) if (g.name == name) return g;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllSceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (IsLive) Engine.Deactivate(this);
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_Awoken) Engine.Call(mb, "OnDestroy");
                c.m_Destroyed = true;
            }
            transform.DetachFromParent();
            m_Destroyed = true;
            Engine.Unregister(this);
        }
    }
}
