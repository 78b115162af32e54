// Stand-in for the uNature asset (uNature.Core.Terrains.UNTerrain), written from LBIntegration's calls:
// a terrain component with the properties PoolItemType, manageGrass, manageTrees, sectorResolution and the field PoolAmount.
using System;
using UnityEngine;

namespace uNature.Core.Terrains
{
    /// <summary>
    /// uNature's management of a terrain
    /// </summary>
    public class UNTerrain : MonoBehaviour
    {
        /// <summary>
        /// Number of pool items
        /// </summary>
        public int PoolAmount;

        /// <summary>
        /// Type of the pool items (a uNature.Core.Pooling.PoolItem type)
        /// </summary>
        public Type PoolItemType { get; set; }

        /// <summary>
        /// uNature manages the grass of the terrain
        /// </summary>
        public bool manageGrass { get; set; }

        /// <summary>
        /// uNature manages the trees of the terrain
        /// </summary>
        public bool manageTrees { get; set; }

        /// <summary>
        /// Number of sectors along a side of the terrain
        /// </summary>
        public int sectorResolution { get; set; }
    }
}
