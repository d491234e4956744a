// Stand-in for the iTween animation library: a component on the target GameObject that animates over
// the engine stand-in's frames and calls the named callbacks by reflection, as SendMessage does.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    const float Eps = 1e-5f;
    enum Kind { Value, Move }

    Hashtable m_Args;
    Kind m_Kind;
    string m_Name;
    float m_Time, m_Delay, m_Elapsed;
    string m_Ease;
    int m_CreatedFrame;
    bool m_Started;
    float m_From, m_To;
    Vector3[] m_Points;
    float[] m_Lengths;

    /// <summary>A table of the given key/value pairs; keys are matched without regard to case.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key/value pairs.");
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    /// <summary>Tweens a number from "from" to "to" and hands each value to "onupdate".</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tw = Launch(target, args, Kind.Value);
        tw.m_From = Convert.ToSingle(Get(args, "from", 0f));
        tw.m_To = Convert.ToSingle(Get(args, "to", 0f));
    }

    /// <summary>Moves the target in world space to "position", or through the points of "path".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tw = Launch(target, args, Kind.Move);
        object path = Get(args, "path", null);
        tw.m_Points = path is Vector3[] points ? points : new[] { (Vector3)Get(args, "position", target.transform.position) };
    }

    /// <summary>Stops every tween running on the target, with no callbacks.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tw in target.GetComponents<iTween>()) tw.Halt();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tw in target.GetComponents<iTween>()) if (tw.m_Name == name) tw.Halt();
    }

    static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        iTween tw = target.AddComponent<iTween>();
        tw.m_Args = args;
        tw.m_Kind = kind;
        tw.m_Name = Get(args, "name", null) as string;
        tw.m_Time = Math.Max(0f, Convert.ToSingle(Get(args, "time", 1f)));
        tw.m_Delay = Convert.ToSingle(Get(args, "delay", 0f));
        tw.m_Ease = (Get(args, "easetype", "linear") ?? "linear").ToString();
        tw.m_CreatedFrame = Time.frameCount;
        return tw;
    }

    static object Get(Hashtable args, string key, object fallback)
    {
        return args.ContainsKey(key) ? args[key] : fallback;
    }

    void Halt()
    {
        m_Args = null;
        Destroy(this);
    }

    /// <summary>Starts on the frame after it was made and advances by Time.deltaTime; the last frame sets
    /// the end value exactly, then "oncomplete" is called and the component removed.</summary>
    void Update()
    {
        if (m_Args == null)
        {
            // A copy made by Instantiate carries no tween.
            Destroy(this);
            return;
        }
        if (Time.frameCount == m_CreatedFrame) return;
        m_Elapsed += Time.deltaTime;
        float time = m_Elapsed - m_Delay;
        if (time < -Eps) return;
        if (!m_Started)
        {
            m_Started = true;
            if (m_Kind == Kind.Move) BuildPath();
        }
        bool done = time >= m_Time - Eps;
        float p = done ? 1f : Evaluate(m_Ease, Mathf.Clamp01(time / m_Time));
        if (m_Kind == Kind.Value) Send("onupdate", m_From + (m_To - m_From) * p);
        else transform.position = PointAt(p);
        if (done && m_Args != null)
        {
            Hashtable args = m_Args;
            Halt();
            Send(args, "oncomplete", Get(args, "oncompleteparams", null));
        }
    }

    void Send(string key, object value) { if (m_Args != null) Send(m_Args, key, value); }

    /// <summary>Calls the method named under key on each behaviour of key+"target" (default: this object).</summary>
    void Send(Hashtable args, string key, object value)
    {
        string method = Get(args, key, null) as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = Get(args, key + "target", null) as GameObject ?? (this ? gameObject : null);
        if (target == null) return;
        bool received = false;
        foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = FindMethod(b.GetType(), method);
            if (m == null) continue;
            received = true;
            ParameterInfo[] ps = m.GetParameters();
            object[] call = ps.Length == 0 ? null : new[] { ConvertTo(value, ps[0].ParameterType) };
            try { m.Invoke(b, call); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }
        if (!received) Debug.LogWarning("iTween: " + key + " " + method + " has no receiver on " + target.name);
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name == name && m.GetParameters().Length <= 1) return m;
            }
        }
        return null;
    }

    static object ConvertTo(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (type == typeof(int) && value is float f) return Mathf.RoundToInt(f);
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type);
        return value;
    }

    /// <summary>The path starts at the current position; a first point equal to it is not repeated.</summary>
    void BuildPath()
    {
        Vector3 start = transform.position;
        int skip = m_Points.Length > 0 && (m_Points[0] - start).sqrMagnitude < Eps ? 1 : 0;
        var points = new Vector3[m_Points.Length - skip + 1];
        points[0] = start;
        Array.Copy(m_Points, skip, points, 1, m_Points.Length - skip);
        m_Points = points;
        m_Lengths = new float[points.Length];
        for (int i = 1; i < points.Length; i++) m_Lengths[i] = m_Lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
    }

    /// <summary>A point on a curve through all points (Catmull-Rom), p spread over the segments by length.</summary>
    Vector3 PointAt(float p)
    {
        int n = m_Points.Length - 1;
        if (n == 0) return m_Points[0];
        float total = m_Lengths[n];
        float d = p * total;
        int i = 1;
        while (i < n && m_Lengths[i] < d) i++;
        float seg = m_Lengths[i] - m_Lengths[i - 1];
        float u = seg > 0f ? (d - m_Lengths[i - 1]) / seg : 1f;
        if (total <= 0f) u = p;
        Vector3 a = m_Points[Math.Max(i - 2, 0)], b = m_Points[i - 1], c = m_Points[i], e = m_Points[Math.Min(i + 1, n)];
        return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - e) * (u * u) + (3f * b - a - 3f * c + e) * (u * u * u));
    }

    /// <summary>Ease curves by name: "linear", or "ease" + In/Out/InOut + Sine/Quad/Cubic/Quart/Quint/Expo/Circ/Back;
    /// other names run linear.</summary>
    static float Evaluate(string ease, float t)
    {
        string name = ease.ToLowerInvariant();
        if (!name.StartsWith("ease")) return t;
        if (name.StartsWith("easeinout")) return t < 0.5f ? In(name.Substring(9), 2f * t) / 2f : 1f - In(name.Substring(9), 2f - 2f * t) / 2f;
        if (name.StartsWith("easeout")) return 1f - In(name.Substring(7), 1f - t);
        if (name.StartsWith("easein")) return In(name.Substring(6), t);
        return t;
    }

    static float In(string family, float t)
    {
        switch (family)
        {
            case "sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case "quad": return t * t;
            case "cubic": return t * t * t;
            case "quart": return t * t * t * t;
            case "quint": return t * t * t * t * t;
            case "expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case "circ": return 1f - Mathf.Sqrt(1f - t * t);
            case "back": return t * t * (2.70158f * t - 1.70158f);
            default: return t;
        }
    }
}
