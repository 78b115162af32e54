// Stand-in for the uNature asset (uNature.Core.FoliageClasses.FoliageCore_MainManager), written from LBIntegration's calls:
// static InitializeAndCreateIfNotFound(), static property instance, InsertFoliageFromTerrain(Terrain), property FoliageGenerationLayerMask.
using System.Collections.Generic;
using UnityEngine;

namespace uNature.Core.FoliageClasses
{
    /// <summary>
    /// The scene's foliage manager
    /// </summary>
    public class FoliageCore_MainManager : MonoBehaviour
    {
        /// <summary>
        /// The terrains whose foliage was inserted into the manager
        /// </summary>
        public List<Terrain> foliageTerrains = new List<Terrain>();

        /// <summary>
        /// Layers on which foliage is generated
        /// </summary>
        public int FoliageGenerationLayerMask { get; set; }

        /// <summary>
        /// The manager in the scene, or null
        /// </summary>
        public static FoliageCore_MainManager instance { get { return FindObjectOfType<FoliageCore_MainManager>(); } }

        /// <summary>
        /// Adds a manager to the scene if there is none
        /// </summary>
        public static void InitializeAndCreateIfNotFound()
        {
            if (instance == null) { new GameObject("uNature_FoliageManager").AddComponent<FoliageCore_MainManager>(); }
        }

        /// <summary>
        /// Takes over the foliage of a terrain
        /// </summary>
        public void InsertFoliageFromTerrain(Terrain terrain)
        {
            foliageTerrains.Add(terrain);
        }
    }
}
