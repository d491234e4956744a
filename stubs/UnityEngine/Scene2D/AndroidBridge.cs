// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject and the UnitySendMessage callback).
// There is no Java: every call goes to AndroidBridge.Handler, which the phone stand-in sets; a call that no
// handler answers gives the return type's default. UnitySendMessage reaches the game on the next frame.
using System;

namespace UnityEngine
{
    public static class AndroidBridge
    {
        /// <summary>The unity player's activity object, given by UnityPlayer.currentActivity unless the handler gives another.</summary>
        public const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        public const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

        /// <summary>Answers a call (className, method, args, returnType): "&lt;init&gt;" for a constructor, "get:NAME" for
        /// a field read. Returns the value, or null when it does not know the class or the method. An
        /// AndroidJavaObject is answered with an AndroidJavaObject, or with a class name string that stands for a new
        /// object of that class.</summary>
        public static Func<string, string, object[], Type, object> Handler;

        /// <summary>The phone calling the game: on the next frame the active GameObject of that name gets
        /// SendMessage(methodName, message).</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            Engine.RunNextFrame(() =>
            {
                GameObject target = GameObject.Find(gameObjectName);
                if (target == null)
                {
                    Debug.LogError("UnitySendMessage: object " + gameObjectName + " not found!");
                    return;
                }
                target.SendMessage(methodName, message);
            });
        }

        internal static object Ask(string className, string method, object[] args, Type returnType)
        {
            Func<string, string, object[], Type, object> h = Handler;
            return h == null ? null : h(className, method, args ?? new object[0], returnType);
        }

        internal static T Convert<T>(object answer)
        {
            if (answer == null) return default(T);
            if (answer is T t) return t;
            if (typeof(T) == typeof(AndroidJavaObject) && answer is string cls) return (T)(object)new AndroidJavaObject(cls, true);
            if (typeof(T) == typeof(string)) return (T)(object)answer.ToString();
            try
            {
                if (answer is IConvertible) return (T)System.Convert.ChangeType(answer, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            return default(T);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string m_ClassName;

        /// <summary>The Java class this object is an instance of.</summary>
        public string ClassName { get { return m_ClassName; } }

        /// <summary>Constructs a Java object: the handler hears "&lt;init&gt;" with the arguments.</summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            AndroidBridge.Ask(className, "<init>", args, typeof(void));
        }
        internal AndroidJavaObject(string className, bool existing) { m_ClassName = className; }

        public void Call(string methodName, params object[] args) { AndroidBridge.Ask(m_ClassName, methodName, args, typeof(void)); }
        public T Call<T>(string methodName, params object[] args) { return AndroidBridge.Convert<T>(AndroidBridge.Ask(m_ClassName, methodName, args, typeof(T))); }
        public void CallStatic(string methodName, params object[] args) { AndroidBridge.Ask(m_ClassName, methodName, args, typeof(void)); }
        public T CallStatic<T>(string methodName, params object[] args) { return AndroidBridge.Convert<T>(AndroidBridge.Ask(m_ClassName, methodName, args, typeof(T))); }
        public T GetStatic<T>(string fieldName)
        {
            object answer = AndroidBridge.Ask(m_ClassName, "get:" + fieldName, null, typeof(T));
            if (answer == null && m_ClassName == AndroidBridge.UnityPlayerClass && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                answer = new AndroidJavaObject(AndroidBridge.ActivityClass, true);
            return AndroidBridge.Convert<T>(answer);
        }
        public void Dispose() { }
        public override string ToString() { return m_ClassName; }
    }

    /// <summary>A Java class, for its static methods and fields.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
