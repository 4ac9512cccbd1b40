// Stand-in for Unity's UnityEngine.Debug and UnityEngine.Assertions.Assert (engine not available here).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
            // Also kept in Engine.Errors, while Unity only logs it.
            Engine.Errors.Add(message?.ToString());
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("[Exception] " + exception);
            Engine.Errors.Add(exception.GetType().Name + ": " + exception.Message);
        }

        public static void Assert(bool condition)
        {
            if (!condition) LogError("Assertion failed");
        }

        /// <summary>
        /// Does nothing here, while Unity's Debug.Break pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition) Debug.LogError("Assertion failed. Value was False\nExpected: True");
        }
    }
}
