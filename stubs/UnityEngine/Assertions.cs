// Stand-in for the Unity engine's UnityEngine.Assertions.Assert: a failed assertion logs an error, as Unity does by default, and does not throw.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void AreNotEqual<T>(T expected, T actual)
        {
            AreNotEqual(expected, actual, null);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual))
            {
                Debug.LogError("Assertion failed. Values are equal.\nExpected: " + Show(expected) + " != " + Show(actual) + "\n" + message);
            }
        }

        private static string Show(object value)
        {
            return value == null ? "null" : value.ToString();
        }
    }
}
