// Stand-in for the EasyRoads3D v3 asset (EasyRoads3Dv3.ERRoadNetwork), written from LBIntegration's calls:
// a new network is made on each call (Activator.CreateInstance), then GetRoads() and GetRoadByName(name).
using System.Collections.Generic;

namespace EasyRoads3Dv3
{
    /// <summary>
    /// The road network of the scene
    /// </summary>
    public class ERRoadNetwork
    {
        /// <summary>
        /// The roads of the scene, shared by every network instance (fill it to build the scene's roads)
        /// </summary>
        public static List<ERRoad> roads = new List<ERRoad>();

        /// <summary>
        /// Gets all the roads of the scene
        /// </summary>
        public ERRoad[] GetRoads()
        {
            return roads.ToArray();
        }

        /// <summary>
        /// Gets the road with the given name, or null if there is none
        /// </summary>
        public ERRoad GetRoadByName(string name)
        {
            return roads.Find(road => road.GetName() == name);
        }
    }
}
