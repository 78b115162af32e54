// Stand-in for Unity's engine API (UnityEngine.Debug): only the members Landscape Builder calls, doing the real work.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Logging to the console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Printed exactly like Log here, while Unity marks it as a warning.
        /// </summary>
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }
}
