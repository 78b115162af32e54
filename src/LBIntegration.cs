using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.IO;
#if (UNITY_EDITOR)
using UnityEditor;
using System.Linq;
#endif

/// <summary>
/// Integration of Landscape Builder with third party assets and frameworks 
/// 
/// </summary>
public class LBIntegration : MonoBehaviour {

    #region "EasyRoads3D V3"

    /// <summary>
    /// Check if EasyRoads3D version 3.x is installed in this project
    /// </summary>
    public static bool isEasyRoads3DInstalled()
    {
        bool isInstalled = false;
        Type erType = null;
        try
        {
            erType = Type.GetType("EasyRoads3Dv3.ERRoadNetwork, EasyRoads3Dv3, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (erType != null)
            {
                isInstalled = true;
            }
            return isInstalled;
        }
        catch
        {
            Debug.LogWarning("LBIntegration.isEasyRoads3DInstalled: it appears that EasyRoads3D version 3.x is not installed in this project.");
            return isInstalled;

        }
    }

    /// <summary>
    /// Get roads from the EasyRoads3D asset object (if one exists in the scene)
    /// </summary>
    public static List<LBRoad> GetERRoadList()
    {
        List<LBRoad> lbRoadList = new List<LBRoad>();
        LBRoad lbRoad = null;

        Type erType = null;
        Type erRoadType = null;

        try
        {
            erType = Type.GetType("EasyRoads3Dv3.ERRoadNetwork, EasyRoads3Dv3, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            erRoadType = Type.GetType("EasyRoads3Dv3.ERRoad, EasyRoads3Dv3, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (erType == null)
            {
                Debug.LogError("LBIntegration.GetERRoadList: could not reference EasyRoads3Dv3.ERRoadNetwork class");
            }
            else
            if (erRoadType == null)
            {
                Debug.LogError("LBIntegration.GetERRoadList: could not reference EasyRoads3Dv3.ERRoad class");
            }
            else
            {
                // Create EasyRoads Road Network Instance
                object erRoadNetworkObj = Activator.CreateInstance(erType);
                if (erRoadNetworkObj == null)
                {
                    Debug.LogError("LBIntegration.GetERRoadList: could not access EasyRoads Road Network API");
                }
                else
                {
                    // Get Roads
                    var returnValue = erType.InvokeMember(
                                        "GetRoads",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        erRoadNetworkObj,
                                        new object[] { });

                    if (returnValue != null)
                    {
                        for (int r = 0; r < ((object[])returnValue).Length; r++)
                        {
                            object s = ((object[])returnValue)[r];
                            if (s != null)
                            {
                                lbRoad = new LBRoad();
                                if (lbRoad != null)
                                {

                                    lbRoad.roadName = (string)erRoadType.InvokeMember("GetName",
                                                                                      BindingFlags.InvokeMethod,
                                                                                      null,
                                                                                      s,
                                                                                      new object[] { });

                                    lbRoad.roadLength = (float)erRoadType.InvokeMember("GetLength",
                                                                                      BindingFlags.InvokeMethod,
                                                                                      null,
                                                                                      s,
                                                                                      new object[] { });

                                    lbRoad.roadWidth = (float)erRoadType.InvokeMember("GetWidth",
                                                                                      BindingFlags.InvokeMethod,
                                                                                      null,
                                                                                      s,
                                                                                      new object[] { });

                                    lbRoadList.Add(lbRoad);
                                }

                            }
                        }
                    }
                }
            }
        }
        catch
        {
            Debug.LogWarning("LBIntegration.GetERRoadList: it appears that EasyRoads3D version 3.x is not installed in this project.");
        }
        return lbRoadList;

    }

    /// <summary>
    /// Get the spline points of a road in EasyRoads3D asset
    /// </summary>
    public static Vector3[] GetERRoadSplinePoints(LBRoad lbRoad, LBRoad.SplineType splineType, int filterSize)
    {
        Vector3[] splinePts = null;
        List<Vector3> splinePtsList = new List<Vector3>(); // For the filter
        string splinePointsMethod = string.Empty;

        Type erType = null;
        Type erRoadType = null;

        try
        {
            erType = Type.GetType("EasyRoads3Dv3.ERRoadNetwork, EasyRoads3Dv3, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            erRoadType = Type.GetType("EasyRoads3Dv3.ERRoad, EasyRoads3Dv3, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (erType == null)
            {
                Debug.LogError("LBIntegration.GetERRoadSplinePoints: could not reference EasyRoads3Dv3.ERRoadNetwork class");
            }
            else
            if (erRoadType == null)
            {
                Debug.LogError("LBIntegration.GetERRoadSplinePoints: could not reference EasyRoads3Dv3.ERRoad class");
            }
            else
            {
                // Create EasyRoads Road Network Instance
                object erRoadNetworkObj = Activator.CreateInstance(erType);
                if (erRoadNetworkObj == null)
                {
                    Debug.LogError("LBIntegration.GetERRoadSplinePoints: could not access EasyRoads Road Network API");
                }
                else
                {
                    // First get the road instance from its name
                    var erRoadInstance = erType.InvokeMember(
                                        "GetRoadByName",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        erRoadNetworkObj,
                                        new object[] { lbRoad.roadName });

                    if (erRoadInstance != null)
                    {
                        // Setup the spline
                        if (splineType == LBRoad.SplineType.CenterSpline)
                        {
                            splinePointsMethod = "GetSplinePointsCenter";
                        }
                        else
                        if (splineType == LBRoad.SplineType.LeftSpline)
                        {
                            splinePointsMethod = "GetSplinePointsLeftSide";
                        }
                        else
                        if (splineType == LBRoad.SplineType.RightSpline)
                        {
                            splinePointsMethod = "GetSplinePointsRightSide";
                        }
                        else
                        if (splineType == LBRoad.SplineType.MarkerSpline)
                        {
                            splinePointsMethod = "GetMarkerPositions";
                        }
                        else
                        {
                            splinePointsMethod = "GetSplinePointsCenter";
                        }

                        // Get the spline points
                        splinePts = (Vector3[])erRoadType.InvokeMember(splinePointsMethod,
                                                                      BindingFlags.InvokeMethod,
                                                                      null,
                                                                      erRoadInstance,
                                                                      new object[] { });
                        if (filterSize > 0)
                        {
                            if (splinePts != null)
                            {
                                if (splinePts.Length > 2)
                                {
                                    splinePtsList.Add(splinePts[0]); // start of road
                                    for (int sp = 1; sp < splinePts.Length - 1; sp+= filterSize) // points in-between
                                    {
                                        splinePtsList.Add(splinePts[sp]);
                                    }
                                    splinePtsList.Add(splinePts[splinePts.Length - 1]); // end of road
                                    splinePts = splinePtsList.ToArray();
                                }
                            }
                        }

                    }
                    else
                    {
                        Debug.LogWarning("LBIntegration.GetERRoadSplinePoints - missing road: " + lbRoad.roadName);
                    }
                }
            }
        }
        catch
        {
            Debug.LogError("LBIntegration.GetERRoadSplinePoints: sorry, something went wrong with EasyRoads3Dv3 integration for road: " + lbRoad.roadName);
        }
        return splinePts;

    }

    #endregion

    #region "uNature"

    /// <summary>
    /// Checks uNature 2.10c is installed in this project
    /// </summary>
    public static bool IsuNatureInstalled(bool showErrors)
    {
        bool isInstalled = false;
        Type UNSettingsType = null;
        try
        {
            UNSettingsType = Type.GetType("uNature.Core.Settings.UNSettings, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (UNSettingsType != null)
            {
                isInstalled = true; // will return true for both 1.0 and 2.0
            }
            UNSettingsType = null;
            return isInstalled;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.IsuNatureInstalled: it appears that uNature 2.0 or newer is not installed in this project.");
            }
            return isInstalled;

        }
    }


    /// <summary>
    /// Adds UNTerrain components to terrains and UNSeeker to the main camera and copies Foliage from the terrains into the Foliage Manager for uNature
    /// </summary>
    public static bool uNatureEnable(LBLandscape landscape, Terrain[] landscapeTerrains, bool useuNature, ref bool isSceneSaveRequired)
    {
        bool isEnabled = false;
        int tIndx;
        string uNatureProjectVersion = string.Empty;
        Type UNTerrainType = null;
        Type UNSeekerType = null;
        Type PoolType = null;
        Type UNSettingsType = null;
        Type FoliageMainManagerType = null;

        if (landscape == null)
        {
            Debug.LogError("Landscape Builder Integration - uNature - landscape is not defined");
            return isEnabled;
        }

        if (landscapeTerrains == null)
        {
            Debug.LogError("Landscape Builder Integration - uNature - terrains are not defined");
            return isEnabled;
        }

        if (landscapeTerrains.Length < 1)
        {
            Debug.LogWarning("Landscape Builder Integration - uNature - no terrains attached to landscape");
            return isEnabled;
        }

        try
        {
            UNTerrainType = Type.GetType("uNature.Core.Terrains.UNTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            UNSeekerType = Type.GetType("uNature.Core.Seekers.UNSeeker, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            PoolType = Type.GetType("uNature.Core.Pooling.Pool, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            UNSettingsType = Type.GetType("uNature.Core.Settings.UNSettings, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            FoliageMainManagerType = Type.GetType("uNature.Core.FoliageClasses.FoliageCore_MainManager, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);


            if (UNTerrainType == null)
            {
                Debug.LogWarning("Landscape Builder uNature integration problem - could not find uNature.Core.Terrains.UNTerrain class");
                return isEnabled;
            }

            if (UNSeekerType == null)
            {
                Debug.LogError("Landscape Builder uNature integration problem - could not find uNature.Core.Seekers.UNSeeker class");
                return isEnabled;
            }

            if (PoolType == null)
            {
                Debug.LogError("Landscape Builder uNature integration problem - could not find uNature.Core.Pooling.Pool class");
                return isEnabled;
            }

            if (UNSettingsType == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not update because could not find uNature.Core.Settings.UNSettings class");
                return isEnabled;
            }

            if (FoliageMainManagerType == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not update because could not find uNature.Core.FoliageClasses.FoliageCore_MainManager class");
                return isEnabled;
            }

            ScriptableObject scriptableObject = ScriptableObject.CreateInstance(UNSettingsType);
            uNatureProjectVersion = (string)UNSettingsType.InvokeMember("ProjectVersion",
                                                                   BindingFlags.GetField,
                                                                   null,
                                                                   scriptableObject,
                                                                   new object[] { });
            if (!string.IsNullOrEmpty(uNatureProjectVersion))
            {
                landscape.uNatureProjectVersion = uNatureProjectVersion;
            }

            GameObject mainCameraObj = null;
            LBCameraAnimator flyCamera = FindObjectOfType<LBCameraAnimator>();
            if (flyCamera != null)
            {
                mainCameraObj = flyCamera.gameObject;
            }
            else
            if (Camera.main != null) // will try find by MainCamera tag
            {
                mainCameraObj = Camera.main.gameObject;
            }
            else if (FindObjectOfType<Camera>() != null)
            {
                mainCameraObj = FindObjectOfType<Camera>().gameObject;
            }

            if (useuNature)
            {

                // Ensure the uNature foliage manager component is in the scene
                // Need this because it checks for null on the terrain instance object before it has disposed 
                UnityEngine.Object folManagerComponent = FindObjectOfType(FoliageMainManagerType);
                if (folManagerComponent == null)
                {
                    FoliageMainManagerType.InvokeMember("InitializeAndCreateIfNotFound",
                                                         BindingFlags.InvokeMethod,
                                                         null,
                                                         null,
                                                         new object[] { });

                    uNatureUpdateFoliageGlobalSettings(landscape, true);
                }

                for (tIndx = 0; tIndx < landscapeTerrains.Length; tIndx++)
                {
                    // Add uNature terrain script
                    Component unTerrain = landscapeTerrains[tIndx].GetComponent(UNTerrainType);
                    if (unTerrain == null)
                    {
                        Component comp = landscapeTerrains[tIndx].gameObject.AddComponent(UNTerrainType);
                        if (comp == null)
                        {
                            Debug.LogError("Landscape Builder uNature integration problem - Could not add the UNTerrain component to " + landscapeTerrains[tIndx].name);
                        }
                        else
                        {
                            if (landscape.uNaturePoolTypeName != "None") // Already a Type instance
                            {
                                Type itemtype = uNatureGetPoolType(landscape.uNaturePoolTypeName, true);
                                if (itemtype == null) // use nothing - may produce an exception in the console but does not seem to happen
                                {
                                    Debug.Log("Landscape Builder uNature integration problem - could not get type for " + landscape.uNaturePoolTypeName);
                                }
                                else
                                {
                                    UNTerrainType.InvokeMember("PoolItemType",
                                                               BindingFlags.SetProperty,
                                                               null,
                                                               comp,
                                                               new object[] { itemtype });
                                }

                            }

                            UNTerrainType.InvokeMember("PoolAmount",
                                                       BindingFlags.SetField,
                                                       null,
                                                       comp,
                                                       new object[] { landscape.uNaturePoolAmount });

                            UNTerrainType.InvokeMember("manageGrass",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       comp,
                                                       new object[] { landscape.uNatureSectorGrassManagement });

                            UNTerrainType.InvokeMember("manageTrees",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       comp,
                                                       new object[] { landscape.uNatureTreeManagement });

                            UNTerrainType.InvokeMember("sectorResolution",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       comp,
                                                       new object[] { landscape.uNatureSectorResolution });

                            //Copy foliage from terrain to foliage manager (currently copies every time this function runs)
                            uNatureCopyFoliage(landscapeTerrains[tIndx], true);
                        }
                    }
                }

                // Add uNature seeker script to main camera in the scene
                if (mainCameraObj != null)
                {
                    Component unSeeker = mainCameraObj.GetComponent(UNSeekerType);
                    if (unSeeker == null)
                    {
                        unSeeker = mainCameraObj.AddComponent(UNSeekerType);
                    }
                    if (unSeeker == null)
                    {
                        Debug.LogWarning("Landscape Builder LBIntegration.uNatureEnable - could not add UNSeeker component to " + mainCameraObj.name);
                    }
                }
            }
            else
            {
                if (mainCameraObj != null)
                {
                    Component unSeeker = mainCameraObj.GetComponent(UNSeekerType);
                    if (unSeeker != null)
                    {
                        DestroyImmediate(unSeeker);
                    }
                }

                for (tIndx = 0; tIndx < landscapeTerrains.Length; tIndx++)
                {
                    Component unTerrain = landscapeTerrains[tIndx].GetComponent(UNTerrainType);
                    if (unTerrain != null)
                    {
                        DestroyImmediate(unTerrain);
                    }
                }

                // No direct way to reset a foliage manager instance. This does it via child gameobjects the manager add.
                // Technically this could cause an issue because other components like the puddle system is also on these obejcts, however they can be re-added via uNature again.
                Component[] pools = landscape.GetComponentsInChildren(PoolType);
                if (pools != null)
                {
                    for (tIndx = pools.Length - 1; tIndx >= 0; tIndx--)
                    {
                        DestroyImmediate(pools[tIndx].gameObject);
                    }
                }

                uNatureRemoveTerrainSectors(landscape, true);

            }

            isSceneSaveRequired = true;
            isEnabled = true;
            return isEnabled;

        }
        catch (Exception e)
        {
                Debug.LogWarning("Landscape Builder - uNature 1.x does not seem to be installed in this project. " + e.Message);
            return isEnabled;
        }
    }
    

    /// <summary>
    /// updates uNature UNTerrain components
    /// </summary>
    public static bool uNatureUpdate(LBLandscape landscape, Terrain[] landscapeTerrains, bool useuNature, ref bool isSceneSaveRequired)
    {
        bool isUpdated = false;
        int tIndx;
        string uNatureProjectVersion = string.Empty;
        Type UNTerrainType = null;
        Type UNSeekerType = null;
        Type UNSettingsType = null;

        if (landscape == null)
        {
            Debug.LogError("Landscape Builder Integration - uNatureUpdate - landscape is not defined");
            return isUpdated;
        }

        if (landscapeTerrains == null)
        {
            Debug.LogError("Landscape Builder Integration - uNatureUpdate - terrains are not defined");
            return isUpdated;
        }

        if (landscapeTerrains.Length < 1)
        {
            Debug.LogWarning("Landscape Builder Integration - uNatureUpdate - no terrains attached to landscape");
            return isUpdated;
        }

        try
        {
            UNTerrainType = Type.GetType("uNature.Core.Terrains.UNTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            UNSeekerType = Type.GetType("uNature.Core.Seekers.UNSeeker, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            UNSettingsType = Type.GetType("uNature.Core.Settings.UNSettings, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);

            if (UNTerrainType == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not update because could not find uNature.Core.Terrains.UNTerrain class");
                return isUpdated;
            }

            if (UNSeekerType == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not update because could not find uNature.Core.Seekers.UNSeeker class");
                return isUpdated;
            }

            if (UNSettingsType == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not update because could not find uNature.Core.Settings.UNSettings class");
                return isUpdated;
            }

            ScriptableObject scriptableObject = ScriptableObject.CreateInstance(UNSettingsType);
            uNatureProjectVersion = (string)UNSettingsType.InvokeMember("ProjectVersion",
                                                                   BindingFlags.GetField,
                                                                   null,
                                                                   scriptableObject,
                                                                   new object[] { });

            if (!string.IsNullOrEmpty(uNatureProjectVersion))
            {
                landscape.uNatureProjectVersion = uNatureProjectVersion;
            }

            for (tIndx = 0; tIndx < landscapeTerrains.Length; tIndx++)
            {
                // Get uNature UN Terrain script
                Component unTerrain = landscapeTerrains[tIndx].GetComponent(UNTerrainType);
                if (unTerrain == null)
                {
                    Debug.LogError("uNature integration - could not update because there is no UNTerrain component on " + landscapeTerrains[tIndx].name);
                }
                else
                {
                    if (landscape.uNaturePoolTypeName != "None") // Already a Type
                    {
                        Type itemtype = uNatureGetPoolType(landscape.uNaturePoolTypeName, true);
                        if (itemtype == null) // use nothing - may produce an exception in the console but does not seem to happen
                        {
                            Debug.Log("LBIntegration.uNatureUpdate problem - could not get type for " + landscape.uNaturePoolTypeName);
                        }
                        else
                        {
                            UNTerrainType.InvokeMember("PoolItemType",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       unTerrain,
                                                       new object[] { itemtype });
                        }

                    }

                    UNTerrainType.InvokeMember("PoolAmount",
                                               BindingFlags.SetField,
                                               null,
                                               unTerrain,
                                               new object[] { landscape.uNaturePoolAmount });

                    UNTerrainType.InvokeMember("manageGrass",
                                               BindingFlags.SetProperty,
                                               null,
                                               unTerrain,
                                               new object[] { landscape.uNatureSectorGrassManagement });

                    UNTerrainType.InvokeMember("manageTrees",
                                               BindingFlags.SetProperty,
                                               null,
                                               unTerrain,
                                               new object[] { landscape.uNatureTreeManagement });

                    UNTerrainType.InvokeMember("sectorResolution",
                                               BindingFlags.SetProperty,
                                               null,
                                               unTerrain,
                                               new object[] { landscape.uNatureSectorResolution });

                    isSceneSaveRequired = true;
                    isUpdated = true;
                }
            }

            return isUpdated;

        }
        catch (Exception e)
        {
 
                Debug.LogWarning("LBIntegration.uNatureUpdate - something seems to have gone wrong, please report. " + e.Message);
            return isUpdated;
        }
    }


    /// <summary>
    /// Calculates a rough recommended value for the uNature Sector Resolution setting based on landscape size and terrain count
    /// </summary>
    public static int uNatureSectorResolutionRecommended(Vector2 landscapeSize, int terrainCount)
    {
    int sectorRes = 10; // recommended default

        if (terrainCount > 0)
        {
            if (landscapeSize.x != 0)
            {
                sectorRes = Mathf.CeilToInt((landscapeSize.x/(Mathf.Sqrt(terrainCount))) / 512f * 10f);
            }
        }
        
        return sectorRes;

    }

    /// <summary>
    /// Gets a collection of uNature Foliage Pool Items and returns them as a list of string
    /// </summary>
    public static List<string> uNatureGetPoolTypeTextList(bool showErrors)
    {
        List<string> strList = new List<string>();
        if (strList != null)
        {
            strList.Add("None");
            Type UNPoolItemType = null;

            try
            {
                UNPoolItemType = Type.GetType("uNature.Core.Pooling.PoolItem, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                if (UNPoolItemType == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("Landscape Builder uNature integration - uNatureGetPoolTypeTextList could not find uNature.Core.Pooling.PoolItem class");
                    }
                }
                else
                {
                    // Get a list of Types used for Pool Items
                    Type[] types = (Type[])UNPoolItemType.InvokeMember("PoolTypes",
                                                                       BindingFlags.GetProperty,
                                                                       null,
                                                                       null, // reference type so null for 'this'
                                                                       new object[] { });
                    if (types != null)
                    {
                        for (int t = 0; t < types.Length; t++)
                        {
                            strList.Add(types[t].Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.uNatureGetPoolTypeTextList - something seems to have gone wrong, please report. " + e.Message);
                }
            }
        }
        return strList;

    }

    /// <summary>
    /// From the string name of a uNature Foliage Pool Item gets a Type
    /// </summary>
    public static Type uNatureGetPoolType(string poolTypeName, bool showErrors)
    {
        Type uNatureFoliagePoolItemType = null;
        Type UNPoolItemType = null;
        try
        {
            UNPoolItemType = Type.GetType("uNature.Core.Pooling.PoolItem, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (UNPoolItemType == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("Landscape Builder uNature integration - uNatureGetPoolType could not find uNature.Core.Pooling.PoolItem class");
                }
            }
            else
            {
                // Get a list of Types used for Pool Items
                Type[] types = (Type[])UNPoolItemType.InvokeMember("PoolTypes",
                                                                   BindingFlags.GetProperty,
                                                                   null,
                                                                   null, // reference type so null for 'this'
                                                                   new object[] { });
                if (types != null)
                {
                    for (int t = 0; t < types.Length; t++)
                    {
                        if (types[t].Name == poolTypeName)
                        {
                            uNatureFoliagePoolItemType = types[t];
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.uNatureGetPoolType - something seems to have gone wrong, please report. " + e.Message);
            }
        }
        return uNatureFoliagePoolItemType;

    }

    /// <summary>
    /// Copies terrain foliage to uNature's foliage manager
    /// </summary>
    public static bool uNatureCopyFoliage(Terrain terrain, bool showErrors)
    {
        bool isUpdated = false;
        Type foliageManagType = null;
        try
        {
            if (terrain == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.uNatureCopyFoliage - terrain cannot be null");
                }
            }
            else
            {
                foliageManagType = Type.GetType("uNature.Core.FoliageClasses.FoliageCore_MainManager, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                if (foliageManagType == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.uNatureCopyFoliage could not find uNature.Core.FoliageClasses.FoliageCore_MainManager class");
                    }
                }
                else
                {
                    System.Object foliageManagerInst = foliageManagType.InvokeMember("instance",
                                                                                     BindingFlags.GetProperty,
                                                                                     null,
                                                                                     null,
                                                                                     new object[] { });
                    if (foliageManagerInst == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogWarning("LBIntegration.uNatureCopyFoliage - instance of FoliageCore_MainManager is not set in the scene. Please Report.");
                        }
                    }
                    else
                    {
                        // Copy foliage from terrain to foliage manager
                        foliageManagType.InvokeMember("InsertFoliageFromTerrain",
                                                       BindingFlags.InvokeMethod,
                                                       null,
                                                       foliageManagerInst,
                                                       new object[] { terrain });
                        isUpdated = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.uNatureCopyFoliage - something seems to have gone wrong, please report. " + e.Message);
            }
        }
        return isUpdated;

    }

    /// <summary>
    /// Updates global settings
    /// </summary>
    public static bool uNatureUpdateFoliageGlobalSettings(LBLandscape landscape, bool showErrors)
    {
        bool isUpdated = false;
        Type foliageManagType = null;
        try
        {
            if (landscape == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.uNatureUpdateFoliageGlobalSettings - landscape cannot be null");
                }
            }
            else
            {
                foliageManagType = Type.GetType("uNature.Core.FoliageClasses.FoliageCore_MainManager, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                if (foliageManagType == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.uNatureUpdateFoliageGlobalSettings could not find uNature.Core.FoliageClasses.FoliageCore_MainManager class");
                    }
                }
                else
                {
                    System.Object foliageManagerInst = foliageManagType.InvokeMember("instance",
                                                                                     BindingFlags.GetProperty,
                                                                                     null,
                                                                                     null,
                                                                                     new object[] { });
                    if (foliageManagerInst == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogWarning("LBIntegration.uNatureUpdateFoliageGlobalSettings - instance of FoliageCore_MainManager is not set in the scene. Please Report.");
                        }
                    }
                    else
                    {
                        // Build a layer mask
                        int landscapeLayerMask = 0;
                        int landscapeLayerIndex = 0;
                        landscapeLayerIndex = landscape.GetLandscapeTerrainLayerIndex();
                        landscapeLayerMask = landscapeLayerMask | (1 << landscapeLayerIndex);

                        // Update the foliage manager
                        foliageManagType.InvokeMember("FoliageGenerationLayerMask",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       foliageManagerInst,
                                                       new object[] { landscapeLayerMask }); // Int32
                        isUpdated = true;

                    }
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.uNatureUpdateFoliageGlobalSettings - something seems to have gone wrong, please report. " + e.Message);
            }
        }
        return isUpdated;

    }


    /// <summary>
    /// Deletes uNature sectors from a landscape
    /// </summary>
    public static void uNatureRemoveTerrainSectors(LBLandscape landscape, bool showErrors)
    {
        Type uNatureTerrainSectorType = null;
        try
        {
            uNatureTerrainSectorType = Type.GetType("uNature.Core.Sectors.UNTerrainSector, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (uNatureTerrainSectorType == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.uNatureRemoveTerrainSectors - could not find uNature.Core.Sectors.Sector class");
                }
            }
            else
            if (landscape == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.uNatureRemoveTerrainSectors - landscape cannot be null");
                }
            }
            else
            {
                Component[] sectors = landscape.gameObject.GetComponentsInChildren(uNatureTerrainSectorType);
                if (sectors != null)
                {
                    for (int t = 0; t < sectors.Length; t++)
                    {
                        DestroyImmediate(sectors[t].gameObject);
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.uNatureRemoveTerrainSectors - something seems to have gone wrong, please report. " + e.Message);
            }
        }

    }


    /// <summary>
    /// Get's grass presets from uNature DLL for inclusion in the Grass Presets popup list
    /// </summary>
    public static List<string> uNatureGetGrassPresets()
    {
        // Get list of grass presets from uNature
        List<string> presetNamesList = new List<string>();
        Type uNatureGrassLODSettings = null;
        Type uNatureGrassLODPreset = null;

        try
        {
            uNatureGrassLODSettings = Type.GetType("uNature.Core.Settings.GrassLODsSetting, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            uNatureGrassLODPreset = Type.GetType("uNature.Core.Settings.GrassLODPreset, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (uNatureGrassLODSettings == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not find uNature.Core.Settings.GrassLODsSetting class");
            }
            else
            if (uNatureGrassLODPreset == null)
            {
                Debug.LogError("Landscape Builder uNature integration - could not find uNature.Core.Settings.GrassLODPreset class");
            }
            else
            {
                object grassLodsSetting = Activator.CreateInstance(uNatureGrassLODSettings);

                // Get list of presets
                object[] returnValue = (object[])uNatureGrassLODSettings.InvokeMember("presets",
                                                                                      BindingFlags.GetProperty,
                                                                                      null,
                                                                                      grassLodsSetting,
                                                                                      new object[] { });
                string fillerText = " (uNature.Core.Settings.GrassLODPreset)";
                if (returnValue != null)
                {
                    for (int p = 0; p < returnValue.Length; p++)
                    {
                        object grassPreset = returnValue[p];
                        if (grassPreset != null)
                        {
                            string presetText = grassPreset.ToString();
                            if (presetText.EndsWith(fillerText))
                            {
                                presetText = presetText.Substring(0, presetText.Length - fillerText.Length);
                            }
                            presetNamesList.Add(presetText);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("LBIntegration.uNatureGetGrassPresets error: " + e.Message);
        }
        return presetNamesList;

    }


    #endregion

    #region "Advanced Underwater Shaders Setup (AQUAS)"



    /// <summary>
    /// Check if Advanced Underwater Shader System (AQUAS) version 1.2 or newer is installed in this project.
    /// </summary>
    public static bool isAQUASInstalled(bool showErrors)
    {
        bool isInstalled = false;
        Type aquasType = null;
        try
        {
            aquasType = Type.GetType("AQUAS_Camera, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (aquasType != null)
            {
                isInstalled = true;
            }
            aquasType = null;
            return isInstalled;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.isAQUASInstalled: it appears that AQUAS is not installed in this project.");
            }
            return isInstalled;

        }
    }


    /// <summary>
    /// Check if Advanced Underwater Shaders System (AQUAS) version 1.3 or newer which includes River Generator is installed in this project.
    /// </summary>
    public static bool isAQUASRiverInstalled(bool showErrors)
    {
        bool isInstalled = false;
        Type aquasType = null;
        try
        {
            aquasType = Type.GetType("AQUAS_RiverSetup, Assembly-CSharp-Editor, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (aquasType != null)
            {
                isInstalled = true;
            }
            aquasType = null;
            return isInstalled;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.isAQUASRiverInstalled: it appears that AQUAS v1.3 or newer is not installed in this project.");
            }
            return isInstalled;

        }
    }


    /// <summary>
    /// Adds water with AQUAS 1.2.2 and 1.3 or newer configuration to scene.
    /// </summary>
    public static void AddAQUASWaterToScene(LBWaterParameters lbWaterParms, LBWater lbWater, float sizeX, float sizeZ)
    {
        bool isAquasRiver = isAQUASRiverInstalled(false); // AQUAS 1.3 or newer
        if (lbWaterParms == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToScene - lbWaterParms cannot be null");
            return;
        }

        if (lbWaterParms.waterTransform == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToScene - water transform cannot be null");
            return;
        }

        if (lbWaterParms.waterTransform.gameObject == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToScene - water gameobject cannot be null");
            return;
        }

        Renderer rend = lbWaterParms.waterTransform.GetComponent<Renderer>();
        if (rend == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToScene - water gameobject is missing the rendered");
            return;
        }

        // Adjust the scale of the plane to simulate the actual size of a body of water
        float scaleFactor = Mathf.Max(lbWaterParms.waterSize.x / sizeX, lbWaterParms.waterSize.y / sizeZ);
        lbWaterParms.waterTransform.localScale = scaleFactor * Vector3.one;

        // Just for rivers (and not lakes/seas)
        // River generator resets components automatically
        if (isAquasRiver)
        {
            if (lbWaterParms.isRiver)
            {
                // Remove the mesh collider
                DestroyImmediate(lbWaterParms.waterTransform.GetComponent<MeshCollider>());

                // Do not receive shadows
                rend.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                // Mesh is transparent and needs to be alpha blended.
                // the AQUAS_RenderQueueEditor script will handle this at runtime
                rend.GetComponent<Renderer>().material = lbWaterParms.riverMaterial;
            }
        }

        if (lbWaterParms.waterMainCamera == null)
        {
            Debug.LogWarning("LBIntegration - could not add AQUAS_Camera script to MainCamera.");
            return;
        }

        Type SetupSceneWaterType = null;
        Type SetupSceneWaterReflectionType = null;
        Type SetupSceneWaterRenderQueueType = null;

        try
        {
            // Configure river components
            // River Generator resets components when it generates new mesh
            if (isAquasRiver && lbWaterParms.isRiver) // AQUAS version 1.3 or newer which supports reflection
            {
                SetupSceneWaterReflectionType = Type.GetType("AQUAS_Reflection, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                SetupSceneWaterRenderQueueType = Type.GetType("AQUAS_RenderQueueEditor, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);

                if (SetupSceneWaterReflectionType != null)
                {
                    lbWaterParms.waterTransform.gameObject.AddComponent(SetupSceneWaterReflectionType);
                }
                if (SetupSceneWaterRenderQueueType != null)
                {
                    lbWaterParms.waterTransform.gameObject.AddComponent(SetupSceneWaterRenderQueueType);
                }
            }

            // ---
            SetupSceneWaterType = Type.GetType("AQUAS_Camera, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (SetupSceneWaterType == null)
            {
                Debug.LogError("AQUAS camera script could not be found in the project.");
                return;
            }
            else
            {
                Component aquasCamera = lbWaterParms.waterMainCamera.gameObject.GetComponent(SetupSceneWaterType);
                if (aquasCamera == null)
                {
                    lbWaterParms.waterMainCamera.gameObject.AddComponent(SetupSceneWaterType);
                }

                // Dynamic Sky - check for Tenkoku Dynamic Sky
                GameObject dynamicSky = GameObject.Find("Tenkoku DynamicSky");
                if (dynamicSky == null)
                {
                    // Set up the reflection feature - make all other settings manually via the water script
                    // Create reflection probe for underwater ambient light and reflections
                    GameObject reflectionProbe = new GameObject("Reflection Probe");
                    reflectionProbe.transform.position = lbWaterParms.waterPosition;
                    reflectionProbe.AddComponent<ReflectionProbe>();
                    reflectionProbe.GetComponent<ReflectionProbe>().intensity = 0.3f;
                    reflectionProbe.transform.SetParent(lbWaterParms.waterTransform);
                    reflectionProbe.transform.localPosition = Vector3.zero;

                    // Use custom underwater fog
                    // Default settings are correct
                    rend.sharedMaterial.SetFloat("_EnableCustomFog", 1f);
                    rend.sharedMaterial.SetFloat("_Specular", 0.5f);
                }
                else
                {
                    rend.sharedMaterial.SetFloat("_EnableCustomFog", 0f);
                    rend.sharedMaterial.SetFloat("_Specular", 1f);
                }

                // Caustics
                if (lbWaterParms.waterCausticsPrefabList != null)
                {
                    if (lbWaterParms.waterCausticsPrefabList.Count > 0) // Primary Caustics
                    {
                        if (lbWaterParms.waterCausticsPrefabList[0] == null)
                        {
                            Debug.LogWarning("LBIntegration - could not add Primary Caustics prefab to water in scene");
                        }
                        else
                        {
                            // Create projector for caustics
                            Transform primaryCausticsTransform = Transform.Instantiate(lbWaterParms.waterCausticsPrefabList[0]);
                            primaryCausticsTransform.position = lbWaterParms.waterTransform.position;
                            primaryCausticsTransform.name = "PrimaryCausticsProjector";

                            Projector primaryCausticsProjectorInstance = primaryCausticsTransform.GetComponent<Projector>();
                            if (primaryCausticsProjectorInstance == null)
                            {
                                Debug.LogWarning("LBIntegration - Projector component is missing on Primary Caustics prefab");
                            }
                            else
                            {
                                primaryCausticsProjectorInstance.orthographicSize = lbWater.waterSize.x / 2f; // radius
                                primaryCausticsTransform.SetParent(lbWaterParms.waterTransform);

                                // Make the material unique
                                primaryCausticsProjectorInstance.material = new Material(primaryCausticsProjectorInstance.material);
                            }
                        }
                    }

                    if (lbWaterParms.waterCausticsPrefabList.Count > 1) // Secondary Caustics
                    {
                        if (lbWaterParms.waterCausticsPrefabList[1] == null)
                        {
                            Debug.LogWarning("LBIntegration - could not add Secondary Caustics prefab to water in scene");
                        }
                        else
                        {
                            // Create projector for caustics
                            Transform secondaryCausticsTransform = Transform.Instantiate(lbWaterParms.waterCausticsPrefabList[1]);
                            secondaryCausticsTransform.position = lbWaterParms.waterTransform.position;
                            secondaryCausticsTransform.name = "SecondaryCausticsProjector";

                            Projector secondaryCausticsProjectorInstance = secondaryCausticsTransform.GetComponent<Projector>();
                            if (secondaryCausticsProjectorInstance == null)
                            {
                                Debug.LogWarning("LBIntegration - Projector component is missing on Secondary Caustics prefab");
                            }
                            else
                            {
                                secondaryCausticsProjectorInstance.orthographicSize = lbWater.waterSize.x / 2f; // radius
                                secondaryCausticsTransform.SetParent(lbWaterParms.waterTransform);

                                // Make the material unique
                                secondaryCausticsProjectorInstance.material = new Material(secondaryCausticsProjectorInstance.material);
                            }
                        }
                    }
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogWarning("LBIntegration. Something went wrong with AQUAS. Import AQUAS to use this feature. LB supports version 1.2.2 and newer" + e.Message.ToString());
            return;
        }

    }

    /// <summary>
    /// Adds procedural water with AQUAS 1.3 or newer configuration to scene
    /// </summary>
    public static bool AddAQUASWaterToMesh(LBWaterParameters lbWaterParms, LBWater lbWater)
    {
        bool isAdded = false;
        bool isAquasRiver = isAQUASRiverInstalled(false); // AQUAS 1.3 or newer
        if (lbWaterParms == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToMesh - lbWaterParms cannot be null");
            return isAdded;
        }

        if (lbWaterParms.waterTransform == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToMesh - lbWaterParms.waterTransform cannot be null");
            return isAdded;
        }

        if (!isAquasRiver)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToMesh requires AQUAS 1.3 or newer. Import AQUAS 1.3 or newer to use this feature.");
            return isAdded;
        }

        Renderer rend = lbWaterParms.waterTransform.GetComponent<Renderer>();
        if (rend == null)
        {
            Debug.LogWarning("LBIntegration.AddAQUASWaterToMesh - " + lbWaterParms.waterTransform.name + " is missing the rendered");
            return isAdded;
        }

        // Configure river components
        // River Generator resets components when it generates new mesh
        Type SetupSceneWaterReflectionType = null;
        Type SetupSceneWaterRenderQueueType = null;

        try
        {
            if (isAquasRiver && lbWaterParms.isRiver) // AQUAS version 1.3 or newer which supports reflection
            {
                SetupSceneWaterReflectionType = Type.GetType("AQUAS_Reflection, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                SetupSceneWaterRenderQueueType = Type.GetType("AQUAS_RenderQueueEditor, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);

                if (SetupSceneWaterReflectionType != null)
                {
                    Component aquasReflCamera = lbWaterParms.waterTransform.GetComponent(SetupSceneWaterReflectionType);
                    if (SetupSceneWaterReflectionType != null)
                    {
                        if (aquasReflCamera == null)
                        {
                            lbWaterParms.waterTransform.gameObject.AddComponent(SetupSceneWaterReflectionType);
                        }
                    }
                }
                if (SetupSceneWaterRenderQueueType != null)
                {
                    Component aquasRendCamera = lbWaterParms.waterTransform.GetComponent(SetupSceneWaterRenderQueueType);
                    if (SetupSceneWaterRenderQueueType != null)
                    {
                        if (aquasRendCamera == null)
                        {
                            lbWaterParms.waterTransform.gameObject.AddComponent(SetupSceneWaterRenderQueueType);
                        }
                    }
                }

                // Remove the mesh collider
                DestroyImmediate(lbWaterParms.waterTransform.GetComponent<MeshCollider>());

                // Do not receive shadows
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                // Dynamic Sky - check for Tenkoku Dynamic Sky
                if (GameObject.Find("Tenkoku DynamicSky") == null)
                {
                    // Set up the reflection feature - make all other settings manually via the water script
                    // Create reflection probe for underwater ambient light and reflections
                    Transform reflTransform = lbWaterParms.waterTransform.Find("Reflection Probe");
                    GameObject reflectionProbe;
                    if(reflTransform == null)
                    {
                        reflectionProbe = new GameObject("Reflection Probe");
                    }
                    else
                    {
                        reflectionProbe = reflTransform.gameObject;
                    }
                    ReflectionProbe refProbeComp = reflectionProbe.GetComponent<ReflectionProbe>();
                    if (refProbeComp == null)
                    {
                        refProbeComp = reflectionProbe.AddComponent<ReflectionProbe>();
                    }
                    reflectionProbe.transform.position = lbWaterParms.reflectionProbePosition;
                    refProbeComp.intensity = 0.3f;
                    reflectionProbe.transform.SetParent(lbWaterParms.waterTransform);

                    // Use custom underwater fog
                    // Default settings are correct
                    rend.sharedMaterial.SetFloat("_EnableCustomFog", 1f);
                    rend.sharedMaterial.SetFloat("_Specular", 0.5f);
                }
                else
                {
                    rend.sharedMaterial.SetFloat("_EnableCustomFog", 0f);
                    rend.sharedMaterial.SetFloat("_Specular", 1f);
                }
            }

            isAdded = true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("LBIntegration. Something went wrong with AQUAS. Import AQUAS to use this feature. LB supports version 1.3 and newer" + e.Message.ToString());
            return isAdded;
        }

        return isAdded;

    }

    /// <summary>
    /// Adds a AQUAS camera script to a camera (for AQUAS 1.3 and newer)
    /// </summary>
    public static void AddAQUASCameraScript(GameObject gameObj, bool showErrors, ref bool isSceneSaveRequired)
    {
        if (gameObj == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.AddAQUASCameraScript - gameobject not defined");
            }
            return;
        }

        if (isAQUASInstalled(showErrors) == true)
        {
            Camera cam = gameObj.GetComponent<Camera>();
            if (cam == null)
            {
                if (showErrors)
                {
                    Debug.Log("LBIntegration.AddAQUASCameraScript - no camera attached to " + gameObj.name);
                }
                return;
            }
            // Add camera script
            Type aquasType = Type.GetType("AQUAS_Camera, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (aquasType != null)
            {
                Component aquasCam = gameObj.GetComponent(aquasType);
                if (aquasCam == null)
                {
                    gameObj.AddComponent(aquasType);
                    isSceneSaveRequired = true;
                }
            }

        }
    }

    /// <summary>
    /// Removes a AQUAS camera script from a camera (for AQUAS 1.3 and newer)
    /// </summary>
    public static void RemoveAQUASCameraScript(GameObject gameObj, bool showErrors, ref bool isSceneSaveRequired)
    {
        if (gameObj == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RemoveAQUASCameraScript - gameobject not defined");
            }
            return;
        }

        if (isAQUASInstalled(showErrors) == false)
        {
            return;
        }

        // Remove
        Type aquasType = Type.GetType("AQUAS_Camera, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
        if (aquasType != null)
        {
            Component aquasCam = gameObj.GetComponent(aquasType);
            if (aquasCam != null)
            {
                DestroyImmediate(aquasCam);
                isSceneSaveRequired = true;
            }
            else
            {
                if (showErrors)
                {
                    Debug.LogError("LBIntegration.RemoveAQUASCameraScript - no component to remove");
                }
            }
        }
    }


    /// <summary>
    /// Removes AQUAS reflection and RenderQueue components from River gameObject and Reflection Probe child GO.
    /// Should only be needed with River Generator and AQUAS 1.3 or newer.
    /// </summary>
    public static bool RemoveAQUASComponents(GameObject gameObj, bool showErrors)
    {
        bool isRemoved = false;
        if (gameObj == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RemoveAQUASCameraScript - gameobject not defined");
            }
            return isRemoved;
        }

        if (isAQUASInstalled(showErrors) == false)
        {
            return isRemoved;
        }

        Type SetupSceneWaterReflectionType = null;
        Type SetupSceneWaterRenderQueueType = null;

        try
        {
            SetupSceneWaterReflectionType = Type.GetType("AQUAS_Reflection, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            SetupSceneWaterRenderQueueType = Type.GetType("AQUAS_RenderQueueEditor, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);

            // This should only be needed with River Generator
            Transform reflProbeComp = gameObj.transform.Find("Reflection Probe");
            if (reflProbeComp != null)
            {
                DestroyImmediate(reflProbeComp.gameObject);
            }
            if (SetupSceneWaterRenderQueueType != null)
            {
                Component aquasRenderQueueCam = gameObj.GetComponent(SetupSceneWaterRenderQueueType);
                if (aquasRenderQueueCam != null)
                {
                    DestroyImmediate(aquasRenderQueueCam);
                }
            }
            if (SetupSceneWaterReflectionType != null)
            {
                Component aquasReflCam = gameObj.GetComponent(SetupSceneWaterReflectionType);
                if (aquasReflCam != null)
                {
                    DestroyImmediate(aquasReflCam);
                }
            }
            isRemoved = true;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.RemoveAQUASComponents: it appears that AQUAS 1.3 or newer is not installed in this project.");
            }
            return isRemoved;
        }
        return isRemoved;
    }


    /// <summary>
    /// Enables underwater FX via prefab and Standard Unity image effect scripts
    /// </summary>
    public static void AQUASEnableUnderwaterFX(LBLandscape landscape, GameObject waterGameObj, Vector2 waterSize, float waterLevel, GameObject cameraGameObj, bool isEnable, Transform underWaterFXPrefab, bool showErrors)
    {
        Component lensEffectComp;
        object aquasObjsComp;
        AudioSource audioSource;

        if (cameraGameObj == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - gameobject not defined");
            }
            return;
        }

        if (cameraGameObj.GetComponent<Camera>() == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - there is no camera attached to " + cameraGameObj.name);
            }
            return;
        }

        if (isEnable)
        {
            if (underWaterFXPrefab == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - underWaterFXPrefab is null");
                }
                return;
            }
        }

        if (isAQUASInstalled(showErrors) == false)
        {
            return;
        }

        Type bloomType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.Bloom, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type blurFastOptimizedType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.BlurOptimized, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type vinetteChromaticType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type noiseAndGrainType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.NoiseAndGrain, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type sunShaftsType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.SunShafts, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type globalFogType = LBIntegration.GetClassTypeFromFullName("UnityStandardAssets.ImageEffects.GlobalFog, Assembly-CSharp-firstpass, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        Type lensEffectsType = LBIntegration.GetClassTypeFromFullName("AQUAS_LensEffects, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);

        // Just for information feedback
        if (bloomType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Bloom needs to be installed in this project");
        }
        if (blurFastOptimizedType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Blur Optimized needs to be installed in this project");
        }
        if (vinetteChromaticType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Vignette And Chromatic Aberration needs to be installed in this project");
        }
        if (noiseAndGrainType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Noise And Grain needs to be installed in this project");
        }
        if (sunShaftsType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Sun Shafts needs to be installed in this project");
        }
        if (globalFogType == null && showErrors)
        {
            Debug.LogWarning("Unity Standard Asset ImageEffects Global Fog needs to be installed in this project");
        }
        if (lensEffectsType == null && showErrors)
        {
            Debug.LogWarning("AQUAS_LensEffects was not found. Is AQUAS Water Set (not AQUAS-Lite) installed in this project?");

        }
        if (isEnable)
        {
            if ((bloomType != null) && (blurFastOptimizedType != null) && (vinetteChromaticType != null) && (noiseAndGrainType != null) && (sunShaftsType != null) && (globalFogType != null) && (lensEffectsType != null))
            {
                // Setup underwater fx with the provided image effects
                try
                {
                    // Bloom
                    if (cameraGameObj.GetComponent(bloomType) == null)
                    {
                        cameraGameObj.AddComponent(bloomType);
                    }
                    Component bloomTypeComp = cameraGameObj.GetComponent(bloomType);
                    if (bloomTypeComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add bloom FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        bloomType.InvokeMember("enabled",
                                               BindingFlags.SetProperty,
                                               null,
                                               bloomTypeComp,
                                               new object[] { false });
                        bloomType.InvokeMember("bloomIntensity",
                                               BindingFlags.SetField,
                                               null,
                                               bloomTypeComp,
                                               new object[] { 0.4f });
                        bloomType.InvokeMember("bloomThreshold",
                                               BindingFlags.SetField,
                                               null,
                                               bloomTypeComp,
                                               new object[] { 0.5f });
                        bloomType.InvokeMember("bloomBlurIterations",
                                               BindingFlags.SetField,
                                               null,
                                               bloomTypeComp,
                                               new object[] { 1 });
                    }

                    // BlurFastOptimized
                    if (cameraGameObj.GetComponent(blurFastOptimizedType) == null)
                    {
                        cameraGameObj.AddComponent(blurFastOptimizedType);
                    }
                    Component blurFastOptimizedComp = cameraGameObj.GetComponent(blurFastOptimizedType);
                    if (blurFastOptimizedComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add blur optimized FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        blurFastOptimizedType.InvokeMember("enabled",
                                               BindingFlags.SetProperty,
                                               null,
                                               blurFastOptimizedComp,
                                               new object[] { false });
                        blurFastOptimizedType.InvokeMember("downsample",
                                               BindingFlags.SetField,
                                               null,
                                               blurFastOptimizedComp,
                                               new object[] { 0 });
                        blurFastOptimizedType.InvokeMember("blurSize",
                                               BindingFlags.SetField,
                                               null,
                                               blurFastOptimizedComp,
                                               new object[] { 1.5f });
                        blurFastOptimizedType.InvokeMember("blurIterations",
                                               BindingFlags.SetField,
                                               null,
                                               blurFastOptimizedComp,
                                               new object[] { 2 });
                    }

                    // VignetteAndChromaticAberration
                    if (cameraGameObj.GetComponent(vinetteChromaticType) == null)
                    {
                        cameraGameObj.AddComponent(vinetteChromaticType);
                    }
                    Component vinetteChromaticAberrationComp = cameraGameObj.GetComponent(vinetteChromaticType);
                    if (vinetteChromaticAberrationComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add Vignette And Chromatic Aberration FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        vinetteChromaticType.InvokeMember("enabled",
                                                   BindingFlags.SetProperty,
                                                   null,
                                                   vinetteChromaticAberrationComp,
                                                   new object[] { false });
                        vinetteChromaticType.InvokeMember("intensity",
                                               BindingFlags.SetField,
                                               null,
                                               vinetteChromaticAberrationComp,
                                               new object[] { 0.0f });
                        vinetteChromaticType.InvokeMember("blur",
                                               BindingFlags.SetField,
                                               null,
                                               vinetteChromaticAberrationComp,
                                               new object[] { 0.54f });
                        vinetteChromaticType.InvokeMember("blurDistance",
                                               BindingFlags.SetField,
                                               null,
                                               vinetteChromaticAberrationComp,
                                               new object[] { 1f });
                        vinetteChromaticType.InvokeMember("chromaticAberration",
                                               BindingFlags.SetField,
                                               null,
                                               vinetteChromaticAberrationComp,
                                               new object[] { 0.0f });
                    }

                    // NoiseAndGrain
                    if (cameraGameObj.GetComponent(noiseAndGrainType) == null)
                    {
                        cameraGameObj.AddComponent(noiseAndGrainType);
                    }
                    Component noiseAndGrainComp = cameraGameObj.GetComponent(noiseAndGrainType);
                    if (noiseAndGrainComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add Noise And Grain FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        noiseAndGrainType.InvokeMember("enabled",
                                                       BindingFlags.SetProperty,
                                                       null,
                                                       noiseAndGrainComp,
                                                       new object[] { false });
                        noiseAndGrainType.InvokeMember("dx11Grain",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { false });
                        noiseAndGrainType.InvokeMember("monochrome",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { false });
                        noiseAndGrainType.InvokeMember("intensityMultiplier",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 1.86f });
                        noiseAndGrainType.InvokeMember("generalIntensity",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 0.0f });
                        noiseAndGrainType.InvokeMember("blackIntensity",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 1.0f });
                        noiseAndGrainType.InvokeMember("whiteIntensity",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 1f });
                        noiseAndGrainType.InvokeMember("midGrey",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 0.2f });
                        noiseAndGrainType.InvokeMember("softness",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { 0.276f });
                        noiseAndGrainType.InvokeMember("tiling",
                                               BindingFlags.SetField,
                                               null,
                                               noiseAndGrainComp,
                                               new object[] { new Vector3(512, 512, 512) });
                    }

                    // SunShafts
                    if (cameraGameObj.GetComponent(sunShaftsType) == null)
                    {
                        cameraGameObj.AddComponent(sunShaftsType);
                    }
                    Component sunShaftsComp = cameraGameObj.GetComponent(sunShaftsType);
                    if (sunShaftsComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add Sun Shafts FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        sunShaftsType.InvokeMember("enabled",
                                                   BindingFlags.SetProperty,
                                                   null,
                                                   sunShaftsComp,
                                                   new object[] { false });
                        sunShaftsType.InvokeMember("sunShaftIntensity",
                                               BindingFlags.SetField,
                                               null,
                                               sunShaftsComp,
                                               new object[] { 0.6f });
                        sunShaftsType.InvokeMember("sunShaftBlurRadius",
                                               BindingFlags.SetField,
                                               null,
                                               sunShaftsComp,
                                               new object[] { 1f });
                        sunShaftsType.InvokeMember("radialBlurIterations",
                                               BindingFlags.SetField,
                                               null,
                                               sunShaftsComp,
                                               new object[] { 3 });
                        sunShaftsType.InvokeMember("maxRadius",
                                               BindingFlags.SetField,
                                               null,
                                               sunShaftsComp,
                                               new object[] { 0.1f });
                    }

                    // Global Fog
                    if (cameraGameObj.GetComponent(globalFogType) == null)
                    {
                        cameraGameObj.AddComponent(globalFogType);
                    }
                    Component globalFogComp = cameraGameObj.GetComponent(globalFogType);
                    if (globalFogComp == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add Global Fog FX to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        globalFogType.InvokeMember("enabled",
                                                   BindingFlags.SetProperty,
                                                   null,
                                                   globalFogComp,
                                                   new object[] { false });
                    }

                    // AudioSource
                    // Just add the component but do not configure any values
                    if (cameraGameObj.GetComponent<AudioSource>() == null)
                    {
                        cameraGameObj.AddComponent<AudioSource>();
                    }
                    AudioSource src = cameraGameObj.GetComponent<AudioSource>();
                    if (src == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogError("LBIntegration.AQUASEnableUnderwaterFX - could not add an AudioSource to " + cameraGameObj.name);
                        }
                    }
                    else
                    {
                        // Possible Unity weirdness in disabling the property so do it this way
                        src.GetType().InvokeMember("enabled",
                                               BindingFlags.SetProperty,
                                               null,
                                               src,
                                               new object[] { true });
                    }

                    // underwater fx prefab - add as a child of the Main Camera, so it follows the camera around
                    Transform underWaterFX = null;
                    if (cameraGameObj.GetComponentInChildren(lensEffectsType) == null)
                    {
                        underWaterFX = Instantiate(underWaterFXPrefab); // instance - need for clean-up
                        if (underWaterFX == null)
                        {
                            Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - could not instantiate prefab: " + underWaterFXPrefab.name);
                        }
                        else
                        {
                            underWaterFX.name = "UnderWaterCameraEffects";
                            underWaterFX.SetParent(cameraGameObj.transform);
                            underWaterFX.localPosition = new Vector3(0, 0f, 0);
                            underWaterFX.localEulerAngles = new Vector3(0, 0, 0);
                        }
                    }
                    if (underWaterFX != null) // just instanced
                    {
                        lensEffectComp = underWaterFX.GetComponent(lensEffectsType);
                        if (lensEffectComp == null)
                        {
                            if (showErrors)
                            {
                                Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - could not add AQUAS_LensEffects to " + underWaterFX.name + " which is a child of " + cameraGameObj.name);
                            }
                        }
                        else
                        {
                            aquasObjsComp = lensEffectsType.InvokeMember("gameObjects",
                                                                                BindingFlags.GetField,
                                                                                null,
                                                                                lensEffectComp,
                                                                                new object[] { });

                            if (aquasObjsComp != null)
                            {
                                // Configure the AquasObjects component
                                aquasObjsComp.GetType().InvokeMember("useSquaredPlanes",
                                                                     BindingFlags.SetField,
                                                                     null,
                                                                     aquasObjsComp,
                                                                     new object[] { true });

                                aquasObjsComp.GetType().InvokeMember("mainCamera",
                                                                     BindingFlags.SetField,
                                                                     null,
                                                                     aquasObjsComp,
                                                                     new object[] { cameraGameObj });

                                List<GameObject> waterPlanes = new List<GameObject>();
                                waterPlanes.Add(waterGameObj);


                                aquasObjsComp.GetType().InvokeMember("waterPlanes",
                                                                     BindingFlags.SetField,
                                                                     null,
                                                                     aquasObjsComp,
                                                                     new object[] { waterPlanes });
                            }
                        }
                    }

                    // update camera clip plane distance
                    cameraGameObj.GetComponent<Camera>().farClipPlane = landscape.size.x;

                    // Additional fix that can be applied to the water for close camera shots so the camera
                    // background does not bleed through - see LB help (instructions from AQUAS developer) 
                    AQUASUpdateBorders(landscape, waterGameObj, waterSize, waterLevel, showErrors);



                }
                catch (Exception e)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.AQUASEnableUnderwaterFX - sorry, something went wrong. " + e.Message);
                    }
                    return;
                }
            }
        }
        else // not isEnable
        {
            // Remove
            // Child underwater Camera effects
            if (bloomType != null)
            {
                Component comp = cameraGameObj.GetComponent(bloomType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }
            if (blurFastOptimizedType != null)
            {
                Component comp = cameraGameObj.GetComponent(blurFastOptimizedType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }
            if (vinetteChromaticType != null)
            {
                Component comp = cameraGameObj.GetComponent(vinetteChromaticType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }
            if (noiseAndGrainType != null)
            {
                Component comp = cameraGameObj.GetComponent(noiseAndGrainType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }
            if (sunShaftsType != null)
            {
                Component comp = cameraGameObj.GetComponent(sunShaftsType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }
            if (globalFogType != null)
            {
                Component comp = cameraGameObj.GetComponent(globalFogType);
                if (comp != null)
                {
                    DestroyImmediate(comp);
                }
            }

            // find and delete AQUAS_LensEffects camera child
            Component underWaterFX = lensEffectsType != null ? cameraGameObj.GetComponentInChildren(lensEffectsType) : null;
            if (underWaterFX != null)
            {
                DestroyImmediate(underWaterFX.gameObject);
            }

            // Audio source
            audioSource = cameraGameObj.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.enabled = false;
            }

            // Extra water Borders
            Transform borders = waterGameObj.transform.FindChild("Borders");
            if (borders != null)
            {
                DestroyImmediate(borders.gameObject);
            }

        } // isEnable
    }



    /// <summary>
    /// Updates list of water planes for AQUAS 1.37 and earlier
    /// </summary>
    public static void AQUASUpdateWaterPlanes(GameObject cameraGameObj, GameObject waterGameObj, bool showErrors)
    {
        Component lensEffectComp;
        object aquasObjsComp;

        Type lensEffectsType = LBIntegration.GetClassTypeFromFullName("AQUAS_LensEffects, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", false);
        if (lensEffectsType == null && showErrors)
        {
            Debug.LogWarning("AQUAS_LensEffects was not found. Is AQUAS Water Set (not AQUAS-Lite) installed in this project?");
        }
        if (lensEffectsType != null)
        {

            // find the underwater fx (a prefab instanced by LB)
            lensEffectComp = cameraGameObj.GetComponentInChildren(lensEffectsType);
            if (lensEffectComp == null)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.AQUASUpdateWaterPlanes - could find UnderWaterCameraEffects AQUAS_LensEffects component which is a child of " + cameraGameObj.name);
                }
            }
            if (lensEffectComp != null)
            {
                aquasObjsComp = lensEffectsType.InvokeMember("gameObjects",
                                                                    BindingFlags.GetField,
                                                                    null,
                                                                    lensEffectComp,
                                                                    new object[] { });

                if (aquasObjsComp != null)
                {
                    // Configure AquasObjects
                    List<GameObject> waterPlanes = new List<GameObject>();
                    waterPlanes.Add(waterGameObj);

                    aquasObjsComp.GetType().InvokeMember("waterPlanes",
                                                         BindingFlags.SetField,
                                                         null,
                                                         aquasObjsComp,
                                                         new object[] { waterPlanes });

                }
            }
        }
    }




    /// <summary>
    /// Creates four cube primitives as children to waterGameObj.
    /// The borders are placed around the water.
    /// This provides a fix for when the camera is near the water and seen through it (fixed by planes for AQUAS but needs this)
    /// </summary>
    public static void AQUASUpdateBorders(LBLandscape landscape, GameObject waterGameObj, Vector2 waterSize, float waterLevel, bool showErrors)
    {
        // Extra water Borders
        // Creates 4x cubes of 0.1 thickness, which is enough to cover the water edges next to the landscape bounds edges
        Transform borders = waterGameObj.transform.FindChild("Borders");
        Vector3 waterCentrePos = waterGameObj.transform.position;
        if (borders == null)
        {
            GameObject borderHolder = new GameObject();
            borders = borderHolder.transform;
            borders.name = "Borders";

            GameObject leftBorder = GameObject.CreatePrimitive(PrimitiveType.Cube);
            leftBorder.name = "Left Border";
            leftBorder.transform.localScale = new Vector3(waterSize.x, waterLevel, 0.1f);
            leftBorder.transform.position = new Vector3(waterCentrePos.x, waterLevel - (waterLevel / 2), waterCentrePos.z + (waterSize.y / 2));

            GameObject rightBorder = GameObject.CreatePrimitive(PrimitiveType.Cube);
            rightBorder.name = "Right Border";
            rightBorder.transform.localScale = new Vector3(waterSize.x, waterLevel, 0.1f);
            rightBorder.transform.position = new Vector3(waterCentrePos.x, waterLevel - (waterLevel / 2), waterCentrePos.z - (waterSize.y / 2));

            GameObject topBorder = GameObject.CreatePrimitive(PrimitiveType.Cube);
            topBorder.name = "Top Border";
            topBorder.transform.localScale = new Vector3(0.1f, waterLevel, waterSize.y);
            topBorder.transform.position = new Vector3(waterCentrePos.x + (waterSize.x / 2), waterLevel - (waterLevel / 2), waterCentrePos.z);

            GameObject bottomBorder = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bottomBorder.name = "Bottom Border";
            bottomBorder.transform.localScale = new Vector3(0.1f, waterLevel, waterSize.y);
            bottomBorder.transform.position = new Vector3(waterCentrePos.x - (waterSize.x / 2), waterLevel - (waterLevel / 2), waterCentrePos.z);

            leftBorder.transform.SetParent(borders.transform);
            rightBorder.transform.SetParent(borders.transform);
            topBorder.transform.SetParent(borders.transform);
            bottomBorder.transform.SetParent(borders.transform);

            // Set the borders as a child of Water GameObject:
            borders.transform.SetParent(waterGameObj.transform);

        }
        else
        {
            // Just need to update the sizes
            Transform leftBorder = borders.Find("Left Border");
            if (leftBorder != null)
            {
                leftBorder.transform.localScale = new Vector3(waterSize.x, waterLevel, 0.1f);
                leftBorder.transform.position = new Vector3(waterCentrePos.x, waterLevel - (waterLevel / 2), waterCentrePos.z + (waterSize.y / 2));
            }

            Transform rightBorder = borders.Find("Right Border");
            if (rightBorder != null)
            {
                rightBorder.transform.localScale = new Vector3(waterSize.x, waterLevel, 0.1f);
                rightBorder.transform.position = new Vector3(waterCentrePos.x, waterLevel - (waterLevel / 2), waterCentrePos.z - (waterSize.y / 2));
            }

            Transform topBorder = borders.Find("Top Border");
            if (topBorder != null)
            {
                topBorder.transform.localScale = new Vector3(0.1f, waterLevel, waterSize.y);
                topBorder.transform.position = new Vector3(waterCentrePos.x + (waterSize.x / 2), waterLevel - (waterLevel / 2), waterCentrePos.z);
            }
            Transform bottomBorder = borders.Find("Bottom Border");
            if (bottomBorder != null)
            {
                bottomBorder.transform.localScale = new Vector3(0.1f, waterLevel, waterSize.y);
                bottomBorder.transform.position = new Vector3(waterCentrePos.x - (waterSize.x / 2), waterLevel - (waterLevel / 2), waterCentrePos.z);
            }

        }

    }

    #endregion

    #region "Calm Water"
    /// <summary>
    /// Check if Calm Water 1.5.9 or newer is installed in this project.
    /// </summary>
    public static bool IsCalmWaterInstalled(bool showErrors)
    {
        bool isInstalled = false;
        Type calmWaterType = null;
        try
        {
            calmWaterType = Type.GetType("MirrorReflection, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (calmWaterType != null)
            {
                isInstalled = true;
            }
            calmWaterType = null;
            return isInstalled;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.IsCalmWaterInstalled: it appears that Calm Water 1.5.9 or newer is not installed in this project.");
            }
            return isInstalled;

        }
    }

    /// <summary>
    /// Adds calm water with 1.5.9.f1 configuration to scene
    /// </summary>
    public static bool AddCalmWaterToMesh(LBWaterParameters lbWaterParms, LBWater lbWater, bool showErrors)
    {
        bool isAdded = false;
        bool isCalmWater = IsCalmWaterInstalled(false); // Calm Water 1.5.9 or newer
        if (lbWaterParms == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToMesh - lbWaterParms cannot be null");
            return isAdded;
        }

        if (lbWaterParms.waterTransform == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToMesh - lbWaterParms.waterTransform cannot be null");
            return isAdded;
        }

        if (!isCalmWater)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToMesh requires Calm Water 1.5.9 or newer. Import Calm Water 1.5.9 or newer to use this feature.");
            return isAdded;
        }

        lbWaterParms.waterTransform.gameObject.layer = LayerMask.NameToLayer("Water");

        Renderer rend = lbWaterParms.waterTransform.GetComponent<Renderer>();
        if (rend == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToMesh - " + lbWaterParms.waterTransform.name + " is missing the rendered");
            return isAdded;
        }
        DestroyImmediate(lbWaterParms.waterTransform.GetComponent<MeshCollider>());
        rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        isAdded = EnableCalmWaterComponents(lbWaterParms.waterTransform, true, showErrors);

        return isAdded;

    }

    /// <summary>
    /// Adds water with calm water 1.5.9 or newer configuration to scene
    /// </summary>
    public static bool AddCalmWaterToScene(LBWaterParameters lbWaterParms, LBWater lbWater, float sizeX, float sizeZ, bool showErrors)
    {
        bool isAdded = false;


        bool isCalmWater = IsCalmWaterInstalled(false); // Calm Water 1.5.9 or newer
        if (lbWaterParms == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToScene - lbWaterParms cannot be null");
            return isAdded;
        }

        if (lbWaterParms.waterTransform == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToScene - lbWaterParms.waterTransform cannot be null");
            return isAdded;
        }

        if (!isCalmWater)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.AddCalmWaterToScene requires Calm Water 1.5.9 or newer. Import Calm Water 1.5.9 or newer to use this feature.");
            }
            return isAdded;
        }

        lbWaterParms.waterTransform.gameObject.layer = LayerMask.NameToLayer("Water");

        // Adjust the scale of the plane to simulate the actual size of a body of water
        float scaleFactor = Mathf.Max(lbWaterParms.waterSize.x / sizeX, lbWaterParms.waterSize.y / sizeZ);
        lbWaterParms.waterTransform.localScale = scaleFactor * Vector3.one;

        Renderer rend = lbWaterParms.waterTransform.GetComponent<Renderer>();
        if (rend == null)
        {
            Debug.LogWarning("LBIntegration.AddCalmWaterToScene - " + lbWaterParms.waterTransform.name + " is missing the rendered");
            return isAdded;
        }
        DestroyImmediate(lbWaterParms.waterTransform.GetComponent<MeshCollider>());
        rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        isAdded = EnableCalmWaterComponents(lbWaterParms.waterTransform, true, showErrors);
        if (isAdded)
        {
            // Caustics
            if (lbWaterParms.waterCausticsPrefabList != null)
            {
                if (lbWaterParms.waterCausticsPrefabList.Count > 0) // Caustics
                {
                    if (lbWaterParms.waterCausticsPrefabList[0] == null)
                    {
                        if (showErrors)
                        {
                            Debug.LogWarning("LBIntegration.AddCalmWaterToScene - could not add Caustics prefab to water in scene");
                        }
                    }
                    else
                    {
                        // Create projector for caustics
                        Transform primaryCausticsTransform = Transform.Instantiate(lbWaterParms.waterCausticsPrefabList[0]);
                        primaryCausticsTransform.position = lbWaterParms.waterTransform.position;
                        primaryCausticsTransform.name = "CausticsProjector";

                        Projector primaryCausticsProjectorInstance = primaryCausticsTransform.GetComponent<Projector>();
                        if (primaryCausticsProjectorInstance == null)
                        {
                            if (showErrors)
                            {
                                Debug.LogWarning("LBIntegration.AddCalmWaterToScene - Projector component is missing on Primary Caustics prefab");
                            }
                        }
                        else
                        {
                            primaryCausticsProjectorInstance.orthographicSize = lbWater.waterSize.x / 2f; // radius
                            primaryCausticsTransform.SetParent(lbWaterParms.waterTransform);

                            // Make the material unique
                            primaryCausticsProjectorInstance.material = new Material(primaryCausticsProjectorInstance.material);
                        }
                    }
                }
            }
        }
        return isAdded;
    }

    /// <summary>
    /// Enables mirror reflections on calm water (for 1.5.9.f1 but may not work on later versions, so test)
    /// </summary>
    public static bool EnableCalmWaterComponents(Transform waterTransform, bool isEnabled, bool showErrors)
    {
        bool reflectionsEnabled = false;
        Type CalmWaterReflectionType = null;

        try
        {
            CalmWaterReflectionType = Type.GetType("MirrorReflection, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (CalmWaterReflectionType != null)
            {
                Component calmWaterRefl = waterTransform.GetComponent(CalmWaterReflectionType);
                if (calmWaterRefl == null && isEnabled)
                {
                    calmWaterRefl = waterTransform.gameObject.AddComponent(CalmWaterReflectionType);
                    if (calmWaterRefl != null)
                    {
                        // this didn't work via InvokeMember
                        FieldInfo fInfo = CalmWaterReflectionType.GetField("reflectionMask");
                        LayerMask lMask = (LayerMask)fInfo.GetValue(calmWaterRefl);
                        lMask.value = -1 & ~(1 << LayerMask.NameToLayer("Water")) & ~(1 << 25);
                        fInfo.SetValue(calmWaterRefl, lMask);
                    }
                }
                else
                {
                    if (calmWaterRefl != null && !isEnabled)
                    {
                        DestroyImmediate(calmWaterRefl);
                    }

                }
                reflectionsEnabled = true;
            }
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.EnableCalmWaterComponents: it appears that Calm Water 1.5.9 or newer is not installed in this project.");
            }
        }

        return reflectionsEnabled;

    }


    #endregion

    #region "Relief Terrain Pack v3.3"

    /// <summary>
    /// Check if Relief Terrain Pack v3.3 or newer is installed in this project
    /// </summary>
    public static bool isRTPInstalled(bool showErrors)
    {
        bool isInstalled = false;
        Type rtpType = null;
        try
        {
            rtpType = Type.GetType("ReliefTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (rtpType != null)
            {
                isInstalled = true;
            }
            return isInstalled;
        }
        catch
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.isRTPInstalled: it appears that Relief Terrain Pack 3.3 or newer is not installed in this project.");
            }
            return isInstalled;

        }
    }

    /// <summary>
    /// Configure and add Relief Terrain Pack components to terrains
    /// </summary>
    public static bool RTPEnable(LBLandscape landscape, Terrain terrain, bool isEnabled, bool isFirstTerrain, bool isLastTerrain, bool showErrors)
    {
        bool componentAdded = false;
        List<LBTerrainTexture> terrainTextures2Apply = new List<LBTerrainTexture>();

        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RTPEnable: no valid landscape found.");
            }
            return componentAdded;
        }

        if (terrain == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RTPEnable: no valid terrain found");
            }
            return componentAdded;
        }

        if (landscape.terrainTexturesList == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RTPEnable: terrainTexturesList cannot be null");
            }
            return componentAdded;
        }

        if (isEnabled)
        {
            if (landscape.rtpUseTessellation)
            {
                if (terrain.terrainData == null)
                {
                    if (showErrors)
                    {
                        Debug.LogError("LBIntegration.RTPEnable: terrainData cannot be null when RTP Use Tessellation is enabled");
                    }
                    return componentAdded;
                }
            }
        }

        Type reliefTerrain = null;
        Type reliefTerrainGlobalSettingsHolder = null;
        Type RTPLOD = null;
        try
        {
            reliefTerrain = Type.GetType("ReliefTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            reliefTerrainGlobalSettingsHolder = Type.GetType("ReliefTerrainGlobalSettingsHolder, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            RTPLOD = Type.GetType("RTP_LODmanager, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);

            if (reliefTerrain != null && reliefTerrainGlobalSettingsHolder != null && RTPLOD != null)
            {
                Component terrainComponent = terrain.GetComponent(reliefTerrain);
                if (terrainComponent == null && isEnabled)
                {
                    Component newTerrainComponent = terrain.gameObject.AddComponent(reliefTerrain);

                    // Tessellation heightmap
                    if (landscape.rtpUseTessellation && newTerrainComponent != null)
                    {
                        RTPPopulateTessellationMap(terrain, newTerrainComponent, showErrors);
                    }

                    if (isLastTerrain && newTerrainComponent != null)
                    {
                        // dont sync tiled terrains
                        UnityEngine.Object rtpLODmanager = FindObjectOfType(RTPLOD);
                        if (rtpLODmanager == null)
                        {
                            Debug.LogError("LBIntegration.RTPEnable - could not find RTP LOD Manager in scene");
                        }
                        else
                        {
                            RTPLOD.InvokeMember("dont_sync",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { true });

                            RTPLOD.InvokeMember("RTP_CUT_HOLES",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { false }); // Not supported

                            RTPLOD.InvokeMember("MAX_LOD_FIRST",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { 0 });

                            RTPLOD.InvokeMember("MAX_LOD_FIRST_PLUS4",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { 0 });

                            RTPLOD.InvokeMember("MAX_LOD_ADD",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { 0 });

                            RTPLOD.InvokeMember("RTP_SUPER_DETAIL_ADD",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { true });

                            RTPLOD.InvokeMember("RTP_SUPER_DETAIL_FIRST",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { true });

                            RTPLOD.InvokeMember("RTP_TESSELLATION",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { landscape.rtpUseTessellation });

                            RTPLOD.InvokeMember("RTP_HEIGHTMAP_SAMPLE_BICUBIC",
                                                BindingFlags.SetField,
                                                null,
                                                rtpLODmanager,
                                                new object[] { false });
                        }

                        object globalTextureSettings = reliefTerrain.InvokeMember("globalSettingsHolder", BindingFlags.GetField, null, newTerrainComponent, new object[] { });
                        if (globalTextureSettings != null)
                        {
                            terrainTextures2Apply = new List<LBTerrainTexture>(landscape.terrainTexturesList);

                            // Remove disabled from the list only, so not added
                            for (int t = terrainTextures2Apply.Count - 1; t >= 0; t--)
                            {
                                if (terrainTextures2Apply[t].isDisabled)
                                {
                                    terrainTextures2Apply.Remove(terrainTextures2Apply[t]);
                                }
                            }

                            Texture2D[] Bumps = (Texture2D[])reliefTerrainGlobalSettingsHolder.InvokeMember("Bumps", BindingFlags.GetField, null, globalTextureSettings, new object[] { });
                            Texture2D[] Heights = (Texture2D[])reliefTerrainGlobalSettingsHolder.InvokeMember("Heights", BindingFlags.GetField, null, globalTextureSettings, new object[] { });

                            if (Bumps != null && Heights != null)
                            {
                                // Terrain Textures
                                if (terrainTextures2Apply != null)
                                {
                                    int textureCount = terrainTextures2Apply.Count;

                                    if (textureCount > 0)
                                    {
                                        // ReliefTransform - Vector4(scalex, scaley, 0, 0)
                                        Vector2 tileSizeTemp = terrainTextures2Apply[0].tileSize;
                                        Vector4 vctTransform = new Vector4(tileSizeTemp.x, tileSizeTemp.y, 0.0f, 0.0f);
                                        reliefTerrainGlobalSettingsHolder.InvokeMember("ReliefTransform",
                                                                                       BindingFlags.SetField,
                                                                                       null,
                                                                                       globalTextureSettings,
                                                                                       new object[] { vctTransform });

                                        float distStart = 5f;
                                        float mipBias = 0f;
                                        if (landscape.rtpUseTessellation)
                                        {
                                            distStart = 50f;
                                            mipBias = -0.5f;
                                        }
                                        reliefTerrainGlobalSettingsHolder.InvokeMember("distance_start",
                                                                                       BindingFlags.SetField,
                                                                                       null,
                                                                                       globalTextureSettings,
                                                                                       new object[] { distStart });
                                        reliefTerrainGlobalSettingsHolder.InvokeMember("RTP_MIP_BIAS",
                                                                                       BindingFlags.SetField,
                                                                                       null,
                                                                                       globalTextureSettings,
                                                                                       new object[] { mipBias });
                                        // Bump Maps 
                                        for (int tt = 0; tt < textureCount; tt++)
                                        {
                                            Bumps[tt] = terrainTextures2Apply[tt].normalMap;

                                            float flatPixValue = 128f / 255f;

                                            // if tt == 1, 3, 5 or 7 + Texture2DCount - combine 2 Normal maps into 1
                                            // Normal Map interleaving: http://developer.nvidia.com/sites/default/files/akamai/gamedev/docs/Terrain_Tools.pdf (Page 2)

                                            if (tt % 2 == 1) // tt = 1, 3, 5,...
                                            {
                                                if (Bumps[tt - 1] != null || Bumps[tt] != null) // only if any maps exist
                                                {
                                                    Texture2D normal1, normal2;
                                                    // Can't combine with a null image reference, so use blank texture
                                                    if (Bumps[tt - 1] == null)
                                                    {
                                                        normal1 = LBTextureOperations.CreateTexture(Bumps[tt].width, Bumps[tt].height, new Color(flatPixValue, flatPixValue, flatPixValue, flatPixValue));
                                                        normal2 = Bumps[tt];
                                                    }
                                                    else
                                                    if (Bumps[tt] == null)
                                                    {
                                                        normal1 = Bumps[tt - 1];
                                                        normal2 = LBTextureOperations.CreateTexture(Bumps[tt - 1].width, Bumps[tt - 1].height, new Color(flatPixValue, flatPixValue, flatPixValue, flatPixValue));
                                                    }
                                                    else
                                                    {
                                                        normal1 = Bumps[tt - 1];
                                                        normal2 = Bumps[tt];
                                                    }
                                                    Texture2D interleavedNormalMaps = (Texture2D)reliefTerrainGlobalSettingsHolder.InvokeMember("CombineNormals",
                                                                                       BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                                                                                       null,
                                                                                       globalTextureSettings,
                                                                                       new object[] { normal1, normal2 });

                                                    // Use postfix for interleaved normal map texture sets
                                                    string normalTxPostFix = "Bump" + (tt - 1).ToString() + tt.ToString();
                                                    if (tt == 11) // RTP docs
                                                    {
                                                        normalTxPostFix = "BumpAB";
                                                    }
                                                    if (tt < 12)
                                                    {
                                                        reliefTerrainGlobalSettingsHolder.InvokeMember(normalTxPostFix,
                                                                           BindingFlags.SetField,
                                                                           null,
                                                                           globalTextureSettings,
                                                                           new object[] { interleavedNormalMaps });
                                                    }
                                                }
                                            }
                                            else
                                            if (tt == (textureCount - 1) && (Bumps[tt] != null)) // last one and tt = 0, 2, 4, 6, ... and the Normal map is not null as no point combining with a null map!
                                            {
                                                Texture2D normal1 = LBTextureOperations.CreateTexture(Bumps[tt].width, Bumps[tt].height, new Color(flatPixValue, flatPixValue, flatPixValue, flatPixValue));
                                                Texture2D interleavedNormalMaps = (Texture2D)reliefTerrainGlobalSettingsHolder.InvokeMember("CombineNormals",
                                                                                   BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                                                                                   null,
                                                                                   globalTextureSettings,
                                                                                   new object[] { Bumps[tt], normal1 });
                                                // Use postfix for interleaved normal map texture sets
                                                string normalTxPostFix = "Bump" + tt.ToString() + (tt + 1).ToString();
                                                if (tt == 10) // RTP docs
                                                {
                                                    normalTxPostFix = "BumpAB";
                                                }
                                                if (tt < 11)
                                                {
                                                    reliefTerrainGlobalSettingsHolder.InvokeMember(normalTxPostFix,
                                                                       BindingFlags.SetField,
                                                                       null,
                                                                       globalTextureSettings,
                                                                       new object[] { interleavedNormalMaps });
                                                }
                                            }
                                        }

                                        // 'HeightMap', 'HeightMap2' and 'HeightMap3' are reserved postfix keywords processed by RTP

                                        int terrainHeightmapSize = 100000;
                                        for (int p = 0; p < textureCount; p++)
                                        {
                                            Heights[p] = terrainTextures2Apply[p].heightMap;
                                            if (Heights[p] != null)
                                            {
                                                if (Heights[p].width < terrainHeightmapSize)
                                                {
                                                    terrainHeightmapSize = Heights[p].width;
                                                }
                                            }
                                        }
                                        if (terrainHeightmapSize == 100000) // no map
                                        {
                                            terrainHeightmapSize = 256;
                                        }

                                        for (int hm = 0; hm < textureCount; hm++)
                                        {
                                            Heights[hm] = terrainTextures2Apply[hm].heightMap;
                                            if (Heights[hm] == null)
                                            {
                                                // Blank map - need for last entry to even out the colour channel count
                                                Heights[hm] = LBTextureOperations.CreateTexture(terrainHeightmapSize, terrainHeightmapSize, new Color(1f, 1f, 1f, 1f));
                                            }
                                        }

                                        // Count the number of times to iterate through the terrain maps when combining each map
                                        int iterations = 1;
                                        if (textureCount > 8)
                                        {
                                            iterations = 3;
                                        }
                                        else if (textureCount > 4)
                                        {
                                            iterations = 2;
                                        }

                                        for (int it = 0; it < iterations; it++)
                                        {
                                            List<Texture2D> heightmapInComponents = new List<Texture2D>();
                                            Texture2D outputHeightMap = new Texture2D(terrainHeightmapSize, terrainHeightmapSize, TextureFormat.ARGB32, true);
                                            string heightMapPostFix = "HeightMap";

                                            if (outputHeightMap != null)
                                            {
                                                // Add 4 maps at a time to the grey-scale texture to pack colour channels to allow more texture layers
                                                for (int x = (it * 4); x < (it * 4) + 4; x++)
                                                {
                                                    if (x > (textureCount - 1)) // pad out any remainder (if not a multiple of 4)
                                                    {
                                                        heightmapInComponents.Add(LBTextureOperations.CreateTexture(terrainHeightmapSize, terrainHeightmapSize, new Color(1f, 1f, 1f, 1f)));
                                                    }
                                                    else
                                                    {
                                                        heightmapInComponents.Add(Heights[x]);
                                                    }
                                                }


                                                byte[] heightMapChannel1 = LBTextureOperations.GetTextureColourChannel(heightmapInComponents[0], 'R');
                                                byte[] heightMapChannel2 = LBTextureOperations.GetTextureColourChannel(heightmapInComponents[1], 'R');
                                                byte[] heightMapChannel3 = LBTextureOperations.GetTextureColourChannel(heightmapInComponents[2], 'R');
                                                byte[] heightMapChannel4 = LBTextureOperations.GetTextureColourChannel(heightmapInComponents[3], 'R');

                                                Color32[] heightMapPixels = outputHeightMap.GetPixels32();

                                                for (int p = 0; p < heightMapPixels.Length; p++)
                                                {
                                                    heightMapPixels[p].r = heightMapChannel1[p];
                                                    heightMapPixels[p].g = heightMapChannel2[p];
                                                    heightMapPixels[p].b = heightMapChannel3[p];
                                                    heightMapPixels[p].a = heightMapChannel4[p];
                                                }
                                                outputHeightMap.SetPixels32(heightMapPixels);

                                                // Assign settings - but only three are supported
                                                if (it == 0)
                                                {
                                                    heightMapPostFix = "HeightMap";
                                                }
                                                else
                                                if (it == 1)
                                                {
                                                    heightMapPostFix = "HeightMap2";
                                                }
                                                else
                                                if (it == 2)
                                                {
                                                    heightMapPostFix = "HeightMap3";
                                                }
                                                if (it < 3)
                                                {
                                                    reliefTerrainGlobalSettingsHolder.InvokeMember(heightMapPostFix,
                                                                                                           BindingFlags.SetField,
                                                                                                           null,
                                                                                                           globalTextureSettings,
                                                                                                           new object[] { outputHeightMap });
                                                }
                                            }
                                        }
                                    }
                                }

                                if (landscape.rtpUseTessellation)
                                {
                                    reliefTerrainGlobalSettingsHolder.InvokeMember("_TessSubdivisions",
                                                                    BindingFlags.SetField,
                                                                    null,
                                                                    globalTextureSettings,
                                                                    new object[] { 6 });

                                    reliefTerrainGlobalSettingsHolder.InvokeMember("_TessSubdivisionsFar",
                                                                    BindingFlags.SetField,
                                                                    null,
                                                                    globalTextureSettings,
                                                                    new object[] { 20 });
                                }

                                // Refresh 
                                reliefTerrainGlobalSettingsHolder.InvokeMember("RefreshAll",
                                                               BindingFlags.InvokeMethod,
                                                               null,
                                                               globalTextureSettings,
                                                               new object[] { });
                            }


                        }
                    }


                }
                else if (terrainComponent != null && !isEnabled)
                {
                    DestroyImmediate(terrainComponent);
                }
                componentAdded = true;
            }

        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.RTPEnable: something went wrong with Relief Terrain Pack Integration. " + e.Message);
            }
        }

        return componentAdded;
    }

    /// <summary>
    /// Populates a tessellation map for a terrain from its Unity heightmap
    /// </summary>
    private static void RTPPopulateTessellationMap(Terrain terrain, Component rtpReliefTerrainAdded, bool showErrors)
    {
        Type reliefTerrain = null;

        if (terrain == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.RTPPopulateTessellationMap: terrain cannot be null");
            }
            return;
        }

        try
        {
            reliefTerrain = Type.GetType("ReliefTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (reliefTerrain != null)
            {
                Texture2D heightMap = LBLandscapeTerrain.ExportImageBasedHeightmapSingleTerrain(terrain.terrainData, true);
                if (heightMap == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.RTPEnable: could not create tessellation heightmap from terrain");
                    }
                }
                else
                {

                    reliefTerrain.InvokeMember("NormalGlobal",
                                               BindingFlags.SetField,
                                               null,
                                               rtpReliefTerrainAdded,
                                               new object[] { heightMap });
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.RTPPopulateTessellationMap: something went wrong with Relief Terrain Pack Integration. " + e.Message);
            }
        }


    }

    /// <summary>
    /// Creates/Replaces tessellation maps for an array of RTP terrains
    /// </summary>
    public static void RTPUpdateTessellationMaps(LBLandscape landscape, Terrain[] landscapeTerrains, bool showErrors)
    {
        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RTPUpdateTessellationMaps: no valid landscape found.");
            }
            return;
        }
        if (!landscape.rtpUseTessellation)
        {
            return;
        }

        if (landscapeTerrains == null)
        {
            if (showErrors)
            {
                Debug.LogError("LBIntegration.RTPUpdateTessellationMaps: terrains cannot be null");
            }
            return;
        }
        if (landscapeTerrains.Length < 1)
        {
            return;
        }

        Type reliefTerrain = null;
        try
        {
            reliefTerrain = Type.GetType("ReliefTerrain, Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
            if (reliefTerrain != null)
            {
                for (int t = 0; t < landscapeTerrains.Length; t++)
                {
                    if (landscapeTerrains[t] == null)
                    {
                        continue;
                    }
                    Component component = landscapeTerrains[t].gameObject.GetComponent(reliefTerrain);
                    if (component != null)
                    {
                        RTPPopulateTessellationMap(landscapeTerrains[t], component, showErrors);
                    }
                }
            }
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.RTPUpdateTessellationMaps: something went wrong with Relief Terrain Pack Integration. " + e.Message);
            }
        }
    }


    /// <summary>
    /// Checks if height maps are all the same size (prevents assertion errors and crashes to desktop in Unity)
    /// in Relief Terrain Pack when textures are packed into channels together.
    /// </summary>
    public static bool RTPValidation(LBLandscape landscape, bool showErrors)
    {
        bool isValidated = false;
        bool mapOK = true;

        if (landscape == null)
        {
            Debug.LogError("LBIntegration.RTPValidation: no valid landscape found.");
            return isValidated;

        }

        if (landscape.terrainTexturesList == null)
        {
            Debug.LogError("LBIntegration.RTPValidation: terrainTexturesList cannot be null");
            return isValidated;
        }


        if (landscape.rtpUseTessellation)
        {
            List<LBTerrainTexture> terrainTextures2Apply = new List<LBTerrainTexture>(landscape.terrainTexturesList);
            // Remove disabled from the list only, so not checked
            for (int t = terrainTextures2Apply.Count - 1; t >= 0; t--)
            {
                if (terrainTextures2Apply[t].isDisabled)
                {
                    terrainTextures2Apply.Remove(terrainTextures2Apply[t]);
                }
            }
            if (terrainTextures2Apply.Count > 1)
            {
                Vector2 firstMapSize = Vector2.zero;
                foreach (LBTerrainTexture terrainTexture in terrainTextures2Apply)
                {
                    if (terrainTexture.heightMap != null)
                    {
                        if (firstMapSize == Vector2.zero)
                        {
                            firstMapSize.x = terrainTexture.heightMap.width;
                            firstMapSize.y = terrainTexture.heightMap.height;
                        }
                        else
                        {
                            if (terrainTexture.heightMap.width != firstMapSize.x ||
                               terrainTexture.heightMap.height != firstMapSize.y)
                            {
                                if (showErrors)
                                {
                                    Debug.Log("LBIntegration.RTPValidation - all heightmaps need to be the same size");
                                }
                                mapOK = false;
                                break;
                            }
                        }
                    }
                }
            }
            return mapOK;

        }
        else
        {
            return true;
        }

    }


    #endregion

    #region "MegaSplat"

    /// <summary>
    /// Check if MegaSplat version 0.98 or newer is installed in this project
    /// </summary>
    public static bool IsMegaSplatInstalled(bool showErrors)
    {
        bool isMegaSplatInstalled = false;
        return isMegaSplatInstalled;
    }

    /// <summary>
    /// Get the MegaSplat Version
    /// </summary>
    public static string MegaSplatGetVersion(bool showErrors)
    {
        string strVersion = string.Empty;
        return strVersion;
    }

    /// <summary>
    /// Sets MegaSplat terrains (or unsets if isEnabled is false) by configuring the landscape.TerrainCustomMaterial and the terrain material template.
    /// </summary>
    public static bool MegaSplatEnable(LBLandscape landscape, Terrain terrain, Material megaSplatMaterial, bool isEnabled, bool showErrors)
    {
        bool initialized = false;

        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.EnableMegaSplat - landscape cannot be null");
            }
            return initialized;
        }
        if (terrain == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.EnableMegaSplat - terrain cannot be null");
            }
            return initialized;
        }
        if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.EnableMegaSplat - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return initialized;
        }

        if (isEnabled)
        {
            if (megaSplatMaterial != null)
            {
                terrain.materialType = Terrain.MaterialType.Custom;
                terrain.materialTemplate = megaSplatMaterial;
                landscape.terrainCustomMaterial = megaSplatMaterial;
                initialized = true;
                return initialized;
            }
            else
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.EnableMegaSplat - landscape.terrainCustomMaterial cannot be null. Please Report");
                }
            }
        }
        else
        {
            landscape.terrainCustomMaterial = null;
        }

        return initialized;

    }

    /// <summary>
    /// Returns the MegaSplat terrain texture array type, in an object
    /// </summary>
    public static Type MegaSplatGetTextureArrayType(bool showErrors)
    {
        Type mscriptableTextureType = null;
        return mscriptableTextureType;
    }

    /// <summary>
    /// Returns a typical MegaSplat material inside a Resources folder (material convention used by LB)
    /// </summary>
    public static string MegaSplatGetMaterialName(string landscapeName, bool isMeshMaterial, bool includeExtension)
    {
        return landscapeName + (isMeshMaterial ? "_Mesh" : string.Empty) + "_MegaSplatMaterial" + (includeExtension ? ".mat" : string.Empty);
    }

    /// <summary>
    /// Returns a typical MegaSplat shader name (shader convention used by LB)
    /// </summary>
    public static string MegaSplatGetShaderName(string landscapeName, bool isMeshShader)
    {
        return  landscapeName + (isMeshShader ? "_Mesh" : string.Empty) + "_MegaSplat"; // to use as shader name
    }

    /// <summary>
    /// Returns a typical MegaSplat TextureArrayConfig to create object with
    /// </summary>
    public static string MegaSplatGetTextureArrayConfigName(string landscapeName, bool includeExtension)
    {
        return landscapeName + "_MegaSplat_tarray_config" + (includeExtension ? ".asset" : string.Empty);
    }

    /// <summary>
    /// Returns a MegaSplat object for terrain splat maps (texture arrays, packed maps, etc)
    /// </summary>
    public static UnityEngine.Object MegaSplatGetTextureArrayConfig(string landscapeName, bool showErrors) // Integration with MegaSplat
    {
        UnityEngine.Object tarrayConfig = null;
        return tarrayConfig;
    }

    /// <summary>
    /// Gets MegaSplat Material if it exists. Returns null if it doesn't exist or isMeshMaterial is true.
    /// </summary>
    public static Material MegaSplatGetMaterial(string landscapeName, bool isMeshMaterial)
    {
        return null;
    }

    /// <summary>
    /// Used by in the Landscape Terrain Settings panel to configure the MegaSplat material
    /// </summary>
    public static Material MegaSplatConfigureMaterial(LBLandscape landscape, bool autoClosePainter, bool isMeshShader, bool showErrors) // Integration with MegaSplat
    {
        Material material = null;
        if (IsMegaSplatInstalled(showErrors))
        {
            Type megaSplatShaderGUI = null;
            Type terrainPainterWindowType = null;

            try
            {
                megaSplatShaderGUI = Type.GetType("SplatArrayShaderGUI, Assembly-CSharp-Editor, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                terrainPainterWindowType = Type.GetType("JBooth.TerrainPainter.TerrainPainterWindow, Assembly-CSharp-Editor, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                if (megaSplatShaderGUI == null && showErrors)
                {
                    Debug.LogWarning("LBIntegration.MegaSplatConfigureMaterial - could not find SplatArrayShaderGUI editor class. Please Report.");
                }
                if (terrainPainterWindowType == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.MegaSplatConfigureMaterial - could not find TerrainPainterWindowType editor class. Please Report.");
                    }
                }
                else
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.MegaSplatConfigureMaterial - MegaSplat currently does not support setup outside the Editor");
                    }
                }
            } 
            catch(Exception e)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.MegaSplatConfigureMaterial something has gone wrong. Please report. " + e.Message);
                }
            }
        }
        return material;
    }

    /// <summary>
    /// This function compiles and assigns the shader to the MegaSplat material, if one is assigned. Otherwise nothing is done.
    /// </summary>
    public static bool MegaSplatCompileShader(LBLandscape landscape, string[] shaderFeatures, bool isMeshShader, bool showErrors) // Integration with MegaSplat
    {
        bool isCompiled = false;
        if (IsMegaSplatInstalled(showErrors))
        {
            Type megaSplatShaderGUI = null;
            try
            {
                megaSplatShaderGUI = Type.GetType("SplatArrayShaderGUI, Assembly-CSharp-Editor, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", true, true);
                if (megaSplatShaderGUI == null)
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.MegaSplatCompileShader - could not find SplatArrayShaderGUI editor class. Please Report.");
                    }
                    return isCompiled;
                }
                else
                {
                    if (showErrors)
                    {
                        Debug.LogWarning("LBIntegration.MegaSplatCompileShader - MegaSplat currently does not support setup outside the Editor");
                    }
                }
            }
            catch (Exception e)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.MegaSplatCompileShader something has gone wrong. Please report. " + e.Message);
                }
            }
        }
        return isCompiled;
    }

    /// <summary>
    /// This function configures the landscape.TerrainCustomMaterial's associated Texture2DArray using the currently selected terrain textures 
    /// and replaces any existing texture array as part of the landscape.TerrainCustomMaterial.
    /// </summary>
    public static void MegaSplatCreateTextureArray(LBLandscape landscape, LBLandscape.TerrainMaterialType terrainMaterialType, bool showErrors)
    {
        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCreateTextureArray - landscape cannot be null");
            }
            return;
        }
        if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCreateTextureArray - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return;
        }
        if (terrainMaterialType != LBLandscape.TerrainMaterialType.MegaSplat)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCreateTextureArray - The Landscape Terrain Settings needs to have a Material Type of Mega Splat. Please set and try again.");
            }
            return;
        }
        if (landscape.terrainCustomMaterial == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCreateTextureArray - the landscape does not appear to have a MegaSplat terrain material. Has it been initialised in the Landscape Terrain Settings?");
            }
            return;
        }

    }

    public static void MegaSplatReplaceTextureArray(LBLandscape landscape, Texture2DArray newTexture2DArray, bool showErrors)
    {
        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatReplaceTextureArray - landscape cannot be null");
            }
            return;
        }
        if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatReplaceTextureArray - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return;
        }
        if (newTexture2DArray == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatReplaceTextureArray - no Texture2D Array selected");
            }
            return;
        }
        if (landscape.terrainCustomMaterial == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatReplaceTextureArray - the landscape does not appear to have a MegaSplat terrain material. Has it been initialised in the Landscape Terrain Settings?");
            }
            return;
        }

    }


    /// <summary>
    /// From mesh data containing MegaSplat controlA/B structured UV data, process them to the correct uv channel
    /// </summary>
    public static Mesh MegaSplatProcessMesh(Mesh mesh, bool showErrors)
    {
        Mesh processedMesh = null;
        if (mesh != null)
        {

        }
        return processedMesh;
    }

    /// <summary>
    /// Used for 3D props. 
    /// Copies the packed MegaSplat splat control channels onto the mesh vertex colour alpha and UV channel 3, by matching the mesh UVs against the co-ordinates of the splat control texture.
    /// </summary>
    public static Mesh MegaSplatCopyTexturesToMesh(LBLandscape landscape, LBMesh lbMesh, bool showErrors)
    {
        Mesh mesh = (lbMesh != null) ? lbMesh.mesh : null;

        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - landscape parameter cannot be null");
            }
            return mesh;
        }
        if (landscape.terrainCustomMaterial == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - the landscape does not appear to have a MegaSplat material. Has it been initialised in the Landscape Terrain Settings?");
            }
            return mesh;
        }
        if (lbMesh == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - lbMesh parameter cannot be null");
            }
            return mesh;
        }
        if (lbMesh.mesh == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - " + lbMesh.title + " does not have a mesh");
            }
            return mesh;
        }

        Texture2D splatMapPacked = landscape.terrainCustomMaterial.GetTexture("_SplatControl") as Texture2D;

        if (splatMapPacked == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - could not get _SplatControl texture from MegaSplat terrain material. Please Report.");
            }
            return mesh;
        }

        // Get the approriate Unity Terrain that corresponds to the mesh
        string terrainName = mesh.name.Substring(0, mesh.name.LastIndexOf("_Mesh"));
        Terrain[] terrains = landscape.GetComponentsInChildren<Terrain>(true);
        if (terrains == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - could not find any Unity terrains in the landscape. Have you disabled them?");
            }
        }
        else
        {
            if (terrains.Length < 1)
            {
                if (showErrors)
                {
                    Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - no Unity terrains in the landscape. Have you disabled them?");
                }
            }
        }

        Terrain terrain = null;
        for (int t = 0; t < terrains.Length; t++)
        {
            if (terrains[t].name == terrainName)
            {
                terrain = terrains[t];
                break;
            }
        }
        if (terrain == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - could not find the Unity terrain (" + terrainName + ") in the landscape (" + landscape.name + ")");
            }
            return mesh;

        }

        // Get the MegaSplat control texture dimensions
        int width = splatMapPacked.width;
        int height = splatMapPacked.height;

        // Get the UV co-ordinates of the mesh
        Vector2[] texUVs = mesh.uv;
        Color[] meshColours = mesh.colors;

        List<Vector4> uvChannelList = new List<Vector4>(texUVs.Length);

        if (texUVs == null || mesh.uv.Length < 1)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - mesh uv data is missing from " + mesh.name);
            }
        }
        else
        if (meshColours == null || meshColours.Length < 1)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - mesh color data is missing from " + mesh.name);
            }
        }
        else
        if (uvChannelList == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - could not create uv4s for " + mesh.name);
            }
        }
        else
        if (texUVs.Length != meshColours.Length)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTexturesToMesh - uv and color count mismatch on " + mesh.name);
            }
        }
        else
        {
            Color pixel;
            Vector4 txCol = Vector4.zero; // Use the float equivalent of Color

            int terrainRelX = 0;
            int terrainRelZ = 0;

            for (int u = 0; u < texUVs.Length; u++)
            {
                // Get co-ordinates for texture sample match
                terrainRelX = Mathf.FloorToInt(texUVs[u].x * width);
                terrainRelZ = Mathf.FloorToInt(texUVs[u].y * height);

                // Set the current UV to the splat map sample 
                pixel = splatMapPacked.GetPixel(terrainRelX, terrainRelZ);

                meshColours[u].a = pixel.r;
                txCol.w = pixel.g;
                txCol.x = pixel.b;
                uvChannelList.Add(txCol);

            }

            // Apply changes if OK
            if (uvChannelList.Count == texUVs.Length)
            {
                mesh.SetUVs(3, uvChannelList);
                mesh.colors = meshColours;
            }

        }
        return mesh;

    }

    public static void MegaSplatCopyTextures(LBLandscape landscape, LBLandscape.TerrainMaterialType terrainMaterialType, bool showErrors)
    {
        if (landscape == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTextures - landscape cannot be null");
            }
            return;
        }
        if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTextures - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return;
        }
        if (terrainMaterialType != LBLandscape.TerrainMaterialType.MegaSplat)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTextures - The Landscape Terrain Settings needs to have a Material Type of Mega Splat. Please set and try again.");
            }
            return;
        }
        if (landscape.terrainCustomMaterial == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatCopyTextures - the landscape does not appear to have a MegaSplat material. Has it been initialised in the Landscape Terrain Settings?");
            }
            return;
        }

    }


    /// <summary>
    /// Get the zero-based terrain painter tab index for the requested MegaSplat tab
    /// </summary>
    public static int MegaSplatGetTerrainPainterTabIndex(string tabName, bool showErrors)
    {
        int tabIndex = 0;
        if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatGetTerrainPainterTabIndex - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return tabIndex;
        }

        return tabIndex;

    }

    /// <summary>
    /// This function makes LB work with Texture2DArrays that have been created with MegaSplat 0.97 or newer for terrains.
    /// </summary>
    public static bool MegaSplatUpdateShaderSplat(LBLandscape landscape, string splatType, bool isMeshShader, UnityEngine.Object TextureArrayConfig, bool showErrors)
    {
        bool isUpdated = false;

        if (landscape == null && showErrors)
        {
            Debug.LogWarning("LBIntegration.MegaSplatUpdateShaderSplat - landscape cannot be null");
        }

        if (!isMeshShader && (landscape.terrainCustomMaterial == null && showErrors))
        {
            Debug.LogWarning("LBIntegration.MegaSplatUpdateShaderSplat - terrain custom material cannot be null");
        }
        if (!isMeshShader && (landscape.terrainCustomMaterial == null || !landscape.terrainCustomMaterial.shader.name.Contains("MegaSplat")))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatUpdateShaderSplat - landscape does not seem to have MegaSplat shader. Check Landscape Terrain Settings Material Type.");
            }
        }
        else if (!IsMegaSplatInstalled(true))
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatUpdateShaderSplat - MegaSplat 0.98 or newer does not seem to be installed in the project.");
            }
            return isUpdated;
        }
        else if (TextureArrayConfig == null)
        {
            if (showErrors)
            {
                Debug.LogWarning("LBIntegration.MegaSplatUpdateShaderSplat - TextureArrayConfig cannot be null");
            }
            return isUpdated;
        }

        return isUpdated;

    }

    #endregion

    #region "General - Get a named Type from full class name"

    /// <summary>
    /// Gets the last file saved in a folder (used to find the last file saved in a folder)
    /// </summary>
    public static string GetLastUpdatedFile(string folderName, string fileExtension)
    {
        string fileSaved = string.Empty;
        if (!string.IsNullOrEmpty(folderName))
        {
            DirectoryInfo info = new DirectoryInfo(folderName);
            if (info != null)
            {
                FileSystemInfo[] files = info.GetFileSystemInfos("*." + fileExtension);
                // Sort to get the recent file first
                if (files != null && files.Length > 0)
                {
                    Array.Sort(files, 
                               delegate(FileSystemInfo f1, FileSystemInfo f2)
                               {
                                   return f1.LastWriteTime.CompareTo(f2.LastWriteTime);
                               });
                    fileSaved = files[files.Length - 1].Name;
                }
            }
            return fileSaved;
        }
        return fileSaved;

    }

    /// <summary>
    /// Gets a Type given by using its complete name, including namespace and version etc
    /// </summary>
    public static Type GetClassTypeFromFullName(string classFullName, bool showErrors)
    {
        Type reqType = null;
        try
        {
            reqType = Type.GetType(classFullName, true, true);
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.Log("Class not installed: " + e.Message);
            }
        }

        return reqType;

    }

    /// <summary>
    /// Gets the complete name of a Type, including namespace and version etc
    /// </summary>
    public static string GetClassFullName(Type t, bool showErrors)
    {
        string fullName = string.Empty;
        try
        {
            fullName = t.AssemblyQualifiedName;
        }
        catch (Exception e)
        {
            if (showErrors)
            {
                Debug.Log("Class not installed: " + e.Message);
            }
        }

        return fullName;

    }

    /// <summary>
    /// Get a list of methods that the class offers
    /// </summary>
    public static MethodInfo[] ReflectionGetMethods(Type t)
    {
        return t.GetMethods();
    }

    /// <summary>
    /// Lists the class methods for developers
    /// </summary>
    /// <param name="t"></param>
    /// <param name="showParmeters"></param>
    /// <param name="includePrivate"></param>
    /// <param name="includeStatic"></param>
    public static void ReflectionOutputMethods(Type t, bool showParmeters, bool includePrivate, bool includeStatic)
    {
        // This function is not required in the release version - used in development

        BindingFlags flags;
        if (includePrivate && !includeStatic)
        {
            flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
        }
        else
        if (includeStatic && !includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
        }
        else
        if (includeStatic && includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance;
        }
        else
        {
            flags = BindingFlags.Public | BindingFlags.Instance;
        }

        MethodInfo[] miA = t.GetMethods(flags);

        foreach (MethodInfo mi in miA)
        {
            Debug.Log("LBIntegration: Type: " + t.Name + " Method: " + mi.Name);
            if (showParmeters)
            {
                ParameterInfo[] piA = mi.GetParameters();
                if (piA != null)
                {
                    foreach (ParameterInfo pi in piA)
                    {
                        Debug.Log(" Parm: " + pi.Name + " ParmType: " + pi.ParameterType.Name);
                    }
                }
            }
                
        }

    }

    /// <summary>
    /// Lists the class fields for developers
    /// https://msdn.microsoft.com/en-us/library/System.Reflection.BindingFlags.aspx
    /// </summary>
    /// <param name="t"></param>
    /// <param name="includePrivate"></param>
    /// <param name="includeStatic"></param>
    public static void ReflectionOutputFields(Type t, bool includePrivate, bool includeStatic)
    {
        BindingFlags flags;
        if (includePrivate && !includeStatic)
        {
            flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
        }
        else
        if (includeStatic && !includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
        }
        else
        if (includeStatic && includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance;
        }
        else
        {
            flags = BindingFlags.Public | BindingFlags.Instance;
        }

        FieldInfo[] fiA = t.GetFields(flags);

        foreach (FieldInfo fi in fiA)
        {
            Debug.Log("LBIntegration: Type: " + t.Name + " field: " + fi.Name + " fldtype: " + fi.FieldType.Name);
        }

    }

    /// <summary>
    /// Lists the class properties for developers
    /// https://msdn.microsoft.com/en-us/library/System.Reflection.BindingFlags.aspx
    /// </summary>
    /// <param name="t"></param>
    /// <param name="includePrivate"></param>
    /// <param name="includeStatic"></param>
    public static void ReflectionOutputProperties(Type t, bool includePrivate, bool includeStatic)
    {
        BindingFlags flags;
        if (includePrivate && !includeStatic)
        {
            flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
        }
        else
        if (includeStatic && !includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
        }
        else
        if (includeStatic && includePrivate)
        {
            flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance;
        }
        else
        {
            flags = BindingFlags.Public | BindingFlags.Instance;
        }

        PropertyInfo[] piA = t.GetProperties(flags);

        foreach (PropertyInfo pi in piA)
        {
            Debug.Log("LBIntegration: Type: " + t.Name + " property: " + pi.Name + " proptype: " + pi.PropertyType.Name);
        }

    }
    #endregion
}
