// Stand-in for Unity's UnityEngine.Assertions.Assert: a failed assertion logs an error with its message
// (LogType.Assert), as Unity does in development builds; nothing is thrown.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Unlike Unity, whose Assert methods run only where UNITY_ASSERTIONS is defined, these checks
    /// run in every build that uses this stub.
    /// </summary>
    public static class Assert
    {
        static void Fail(string what, string message)
        {
            Debug.Assert(false, string.IsNullOrEmpty(message) ? "Assertion failed. " + what : "Assertion failed. " + what + "\n" + message);
        }
        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value) { IsNull(value, null); }
        public static void IsNull(object value, string message) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        public static void IsNotNull(object value) { IsNotNull(value, null); }
        public static void IsNotNull(object value, string message) { if (IsNullValue(value)) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message);
        }
        // A destroyed engine object counts as null, as Unity's == null says.
        static bool IsNullValue(object value) { return value is Object o ? o == null : value == null; }
    }
}
