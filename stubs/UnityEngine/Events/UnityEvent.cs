// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime
// listeners (AddListener) and persistent calls (the listeners a prefab holds, read from a view and
// carried over by Instantiate with their targets pointed at the copies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Each Invoke runs the persistent calls before the runtime listeners, each from a copy of its
    /// list taken at the start; a persistent call finds its method on the target by name through
    /// reflection and passes a stored argument converted to the parameter type, or else the event's
    /// own arguments, or nothing when the method takes none.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call a prefab holds: a public method of a target object, with no argument, a fixed
    /// argument, or the event's own argument when `argument` is null and the method takes one.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.target || string.IsNullOrEmpty(call.methodName)) continue;
                MethodInfo m = FindTarget(call.target.GetType(), call.methodName, call.argument, eventArgs);
                if (m == null)
                {
                    Debug.LogError("Persistent call " + call.methodName + " not found on " + call.target.GetType().Name);
                    continue;
                }
                int n = m.GetParameters().Length;
                object[] args = n == 0 ? null : call.argument != null ? new[] { Convert(call.argument, m.GetParameters()[0].ParameterType) } : eventArgs;
                try { m.Invoke(call.target, args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }
        static MethodInfo FindTarget(Type t, string name, object argument, object[] eventArgs)
        {
            var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == name).ToArray();
            if (argument != null) return ms.FirstOrDefault(x => x.GetParameters().Length == 1) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            return ms.FirstOrDefault(x => x.GetParameters().Length == eventArgs.Length) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
        }
        static object Convert(object v, Type to)
        {
            if (v == null || to.IsInstanceOfType(v)) return v;
            if (to.IsEnum) return Enum.ToObject(to, System.Convert.ToInt32(v));
            return System.Convert.ChangeType(v, to, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_Calls;
        List<UnityAction> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { Calls.Add(call); }
        /// <summary>
        /// Removes only the first matching entry, as List.Remove does, whereas Unity's
        /// RemoveListener drops every registration of the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { Calls.Remove(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction a in Calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_Calls;
        List<UnityAction<T0>> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in Calls.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0, T1>> m_Calls;
        List<UnityAction<T0, T1>> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { Calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Calls.Remove(call); }
        public void RemoveAllListeners() { Calls.Clear(); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (UnityAction<T0, T1> a in Calls.ToArray()) a(arg0, arg1);
        }
    }
}
