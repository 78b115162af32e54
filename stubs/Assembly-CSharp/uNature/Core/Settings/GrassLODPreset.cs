// Stand-in for the uNature asset (uNature.Core.Settings.GrassLODPreset), written from LBIntegration's calls:
// a preset whose ToString() is "name (uNature.Core.Settings.GrassLODPreset)".
using UnityEngine;

namespace uNature.Core.Settings
{
    /// <summary>
    /// A named grass level of detail preset
    /// </summary>
    public class GrassLODPreset : ScriptableObject
    {
    }
}
