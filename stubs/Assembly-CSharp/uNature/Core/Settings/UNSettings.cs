// Stand-in for the uNature asset (uNature.Core.Settings.UNSettings), written from LBIntegration's calls:
// ScriptableObject.CreateInstance, then the ProjectVersion field.
using UnityEngine;

namespace uNature.Core.Settings
{
    /// <summary>
    /// uNature project settings
    /// </summary>
    public class UNSettings : ScriptableObject
    {
        /// <summary>
        /// The uNature version of the project
        /// </summary>
        public string ProjectVersion = "2.10c";
    }
}
