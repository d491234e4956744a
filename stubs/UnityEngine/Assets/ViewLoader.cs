// The engine stand-in's reader of views (prefabs in a plain JSON form): builds a GameObject asset,
// outside every scene, with its components, their serialized fields, references inside the view,
// assets and the event listeners it holds. Instantiate copies it into a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class ViewLoader : IViewContext
    {
        readonly AssetFolder m_Folder;
        readonly string m_ViewName;
        GameObject m_Root;
        readonly List<(Component, JsonElement)> m_Pending = new List<(Component, JsonElement)>();

        ViewLoader(AssetFolder folder, string name)
        {
            m_Folder = folder;
            m_ViewName = name;
        }

        /// <summary>The view's root, named after the view; null (after logging) if the text is no view.</summary>
        public static GameObject Build(string json, string name, AssetFolder folder)
        {
            bool wasAssetBuild = Engine.CurrentAssetBuild;
            Engine.CurrentAssetBuild = true;
            try
            {
                using (JsonDocument doc = JsonFields.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("a view is a JSON object");
                    var loader = new ViewLoader(folder, name);
                    loader.m_Root = loader.MakeObject(doc.RootElement, null, name);
                    foreach (var (comp, fields) in loader.m_Pending) JsonFields.ReadObject(fields, comp, loader);
                    return loader.m_Root;
                }
            }
            catch (ArgumentException ex)
            {
                Debug.LogError("View " + name + ": " + ex.Message);
                return null;
            }
            finally
            {
                Engine.CurrentAssetBuild = wasAssetBuild;
            }
        }

        static string Str(JsonElement e, string key)
        {
            return e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        GameObject MakeObject(JsonElement e, Transform parent, string name)
        {
            var go = new GameObject(name ?? Str(e, "name") ?? "GameObject");
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            if (e.TryGetProperty("active", out JsonElement active) && active.ValueKind == JsonValueKind.False) go.SetActiveNoNotify(false);
            if (e.TryGetProperty("layer", out JsonElement layer) && layer.ValueKind == JsonValueKind.Number) go.layer = layer.GetInt32();
            if (Str(e, "tag") != null) go.tag = Str(e, "tag");
            if (e.TryGetProperty("components", out JsonElement comps) && comps.ValueKind == JsonValueKind.Array)
            {
                var claimed = new HashSet<Component>();
                // Transforms first: a RectTransform replaces the Transform before anything refers to it.
                var list = comps.EnumerateArray().Select(c => (c, ResolveType(Str(c, "type")))).ToList();
                foreach (var (c, t) in list.Where(x => x.Item2 != null && typeof(Transform).IsAssignableFrom(x.Item2))) AddComponent(go, c, t, claimed);
                foreach (var (c, t) in list.Where(x => x.Item2 == null || !typeof(Transform).IsAssignableFrom(x.Item2))) AddComponent(go, c, t, claimed);
            }
            if (e.TryGetProperty("children", out JsonElement children) && children.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in children.EnumerateArray()) MakeObject(child, go.transform, null);
            }
            return go;
        }

        void AddComponent(GameObject go, JsonElement c, Type t, HashSet<Component> claimed)
        {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.LogError("View " + m_ViewName + ": unknown component type " + (Str(c, "type") ?? "(none)") + " on " + go.name);
                return;
            }
            Component comp = go.m_Components.FirstOrDefault(x => x.GetType() == t && !x.m_Destroyed && !claimed.Contains(x));
            try
            {
                if (comp == null) comp = go.AddComponent(t);
            }
            catch (Exception ex)
            {
                Debug.LogError("View " + m_ViewName + ": cannot add " + t.FullName + ": " + ex.Message);
                return;
            }
            claimed.Add(comp);
            if (c.TryGetProperty("enabled", out JsonElement en) && en.ValueKind == JsonValueKind.False && comp is Behaviour b) b.SetEnabledNoNotify(false);
            if (c.TryGetProperty("fields", out JsonElement fields) && fields.ValueKind == JsonValueKind.Object) m_Pending.Add((comp, fields));
        }

        // ---- types ----
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>A full type name in any loaded assembly (the engine stand-in, the game's "JALDATIX");
        /// failing that, the one component class of that short name.</summary>
        internal static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out Type cached)) return cached;
                Type t = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = a.GetType(name);
                    if (t != null) break;
                }
                if (t == null)
                {
                    try { t = Assembly.Load("JALDATIX").GetType(name); }
                    catch (Exception) { }
                }
                if (t == null && !name.Contains("."))
                {
                    string engine = typeof(Object).Assembly.GetName().Name;
                    var found = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == engine))
                        .SelectMany(Types).Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x)).Distinct().ToList();
                    if (found.Count == 1) t = found[0];
                    else if (found.Count > 1) Debug.LogError("Component type " + name + " is ambiguous: " + string.Join(", ", found.Select(x => x.FullName)));
                }
                if (t != null) s_Types[name] = t;
                return t;
            }
        }
        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); }
        }

        // ---- references ----
        GameObject FindPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".") return m_Root;
            Transform t = m_Root.transform.Find(path);
            if (t == null) Debug.LogError("View " + m_ViewName + ": no object at path " + path);
            return t != null ? t.gameObject : null;
        }

        static bool IsSceneType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        /// <summary>A string is a path in the view for GameObject and component fields, an asset name for
        /// other fields; {"ref": path, "type": component} and {"asset": name, "bundle": other} spell it out.</summary>
        public object ReadObject(JsonElement e, Type t)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                    return IsSceneType(t) ? Ref(e.GetString(), null, t) : Asset(e.GetString(), null, t);
                case JsonValueKind.Object:
                    if (Str(e, "ref") != null) return Ref(Str(e, "ref"), Str(e, "type"), t);
                    if (Str(e, "asset") != null) return Asset(Str(e, "asset"), Str(e, "bundle"), t);
                    break;
            }
            Debug.LogError("View " + m_ViewName + ": " + e.GetRawText() + " is no reference for a " + t.Name);
            return JsonFields.Skip;
        }

        object Ref(string path, string typeName, Type t)
        {
            GameObject go = FindPath(path);
            if (go == null) return null;
            Type want = typeName != null ? ResolveType(typeName) : t;
            if (want == null)
            {
                Debug.LogError("View " + m_ViewName + ": unknown type " + typeName);
                return null;
            }
            Object found = go;
            if (typeof(Component).IsAssignableFrom(want))
            {
                found = go.GetComponent(want);
                if (found == null)
                {
                    Debug.LogError("View " + m_ViewName + ": no " + want.Name + " at path " + path);
                    return null;
                }
            }
            if (!t.IsInstanceOfType(found) && found is Component c && t == typeof(GameObject)) return c.gameObject;
            return t.IsInstanceOfType(found) ? found : null;
        }

        object Asset(string name, string bundle, Type t)
        {
            AssetFolder folder = bundle == null ? m_Folder : AssetBundle.LoadFromFile(bundle).m_Folder;
            return folder != null ? folder.Load(name, t) : null;
        }

        /// <summary>Persistent calls: [{"target": path or {"ref","type"}, "type": component, "method": name,
        /// "arg": value}]. Without a type the target is the first component (or the GameObject itself)
        /// that has the method.</summary>
        public object ReadEvent(JsonElement e, Type t, object existing)
        {
            var ev = (UnityEventBase)(existing ?? Activator.CreateInstance(t, true));
            foreach (JsonElement call in e.EnumerateArray())
            {
                string method = call.ValueKind == JsonValueKind.Object ? Str(call, "method") : null;
                if (method == null)
                {
                    Debug.LogError("View " + m_ViewName + ": a listener needs a method: " + call.GetRawText());
                    continue;
                }
                string path = Str(call, "target"), typeName = Str(call, "type");
                if (call.TryGetProperty("target", out JsonElement te) && te.ValueKind == JsonValueKind.Object)
                {
                    path = Str(te, "ref");
                    typeName = Str(te, "type") ?? typeName;
                }
                GameObject go = FindPath(path);
                if (go == null) continue;
                Object target;
                if (typeName != null) target = (Object)Ref(path, typeName, typeof(Object));
                else target = (Object)go.m_Components.FirstOrDefault(c => !c.m_Destroyed && HasMethod(c.GetType(), method)) ?? (HasMethod(typeof(GameObject), method) ? go : null);
                if (target == null)
                {
                    Debug.LogError("View " + m_ViewName + ": nothing at " + (path ?? "") + " has a method " + method);
                    continue;
                }
                object arg = null;
                if (call.TryGetProperty("arg", out JsonElement a)) arg = ReadArg(a);
                ev.AddPersistentListener(target, method, arg);
            }
            return ev;
        }

        static bool HasMethod(Type t, string name)
        {
            return t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == name);
        }

        object ReadArg(JsonElement a)
        {
            switch (a.ValueKind)
            {
                case JsonValueKind.String: return a.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return a.TryGetInt32(out int i) ? (object)i : (float)a.GetDouble();
                case JsonValueKind.Object:
                    object o = ReadObject(a, typeof(Object));
                    return o == JsonFields.Skip ? null : o;
                default: return null;
            }
        }

        public void UnknownMember(Type t, string name)
        {
            Debug.LogError("View " + m_ViewName + ": " + t.FullName + " has no serialized field or settable property " + name);
        }
    }
}
