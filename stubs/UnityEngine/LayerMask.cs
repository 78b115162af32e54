// Stand-in for Unity's engine API (UnityEngine.LayerMask): only the members Landscape Builder calls, doing the real work.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers, and the names of Unity's built-in layers.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The mask as an int.</summary>
        public int value { get; set; }

        /// <summary>The index of the named layer, or -1 when there is none.</summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName); }
    }
}
