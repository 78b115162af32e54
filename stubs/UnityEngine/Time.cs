// Stand-in for Unity's engine API (UnityEngine.Time): only the members Landscape Builder calls, doing the real work.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Time information.
    /// </summary>
    public static class Time
    {
        private static readonly DateTime startTime = Process.GetCurrentProcess().StartTime;

        /// <summary>The real time in seconds since the process started.</summary>
        public static float realtimeSinceStartup { get { return (float)(DateTime.Now - startTime).TotalSeconds; } }
    }
}
