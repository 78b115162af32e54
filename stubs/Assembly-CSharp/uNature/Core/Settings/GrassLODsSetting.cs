// Stand-in for the uNature asset (uNature.Core.Settings.GrassLODsSetting), written from LBIntegration's calls:
// Activator.CreateInstance, then the presets property.
using System.Collections.Generic;

namespace uNature.Core.Settings
{
    /// <summary>
    /// Grass level of detail settings
    /// </summary>
    public class GrassLODsSetting
    {
        /// <summary>
        /// The grass LOD presets of the project, shared by every settings instance (fill it to add presets)
        /// </summary>
        public static List<GrassLODPreset> presetList = new List<GrassLODPreset>();

        /// <summary>
        /// The grass LOD presets
        /// </summary>
        public GrassLODPreset[] presets { get { return presetList.ToArray(); } }
    }
}
