using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A filter that restricts where trees, grass or meshes are placed
/// </summary>
public class LBFilter
{
    /// <summary>Kinds of filter</summary>
    public enum FilterType
    {
        Texture,
        Area,
        Proximity
    }

    /// <summary>How a filter combines with the other filters</summary>
    public enum FilterMode
    {
        AND,
        OR,
        NOT
    }

    /// <summary>The kind of filter</summary>
    public FilterType filterType = FilterType.Area;
    /// <summary>How the filter combines with the other filters</summary>
    public FilterMode filterMode = FilterMode.AND;
    /// <summary>The area of an Area filter, relative to the landscape position (x along X, y along Z)</summary>
    public Rect areaRect;
    /// <summary>The terrain texture of a Texture filter</summary>
    public LBTerrainTexture terrainTexture;
    /// <summary>The layers of the objects of a Proximity filter</summary>
    public LayerMask layerMask;
    /// <summary>The tag of the objects of a Proximity filter</summary>
    public string filterByTag = string.Empty;
    /// <summary>The closest distance in metres to the objects of a Proximity filter</summary>
    public float minProximity = 10f;
    /// <summary>minProximity squared (set when placing)</summary>
    public float minProximitySquared;
    /// <summary>World positions of the objects of a Proximity filter (set when placing)</summary>
    public List<Vector3> objectPositionProximityCacheList;

    /// <summary>
    /// The area in world space, for a landscape at landscapePosition
    /// </summary>
    public Rect GetWorldSpaceAreaRect(Vector3 landscapePosition)
    {
        // The rect's y maps to world Z and only its corner moves. A rect (100, 200, 50, 50) with
        // the landscape at (1000, 0, 0) becomes (1100, 200, 50, 50).
        return new Rect(areaRect.x + landscapePosition.x, areaRect.y + landscapePosition.z, areaRect.width, areaRect.height);
    }

    /// <summary>
    /// Does the list (which may be null) hold a filter of the type?
    /// </summary>
    public static bool Contains(List<LBFilter> filterList, FilterType filterType)
    {
        // A null list gives false, and null entries are skipped instead of throwing.
        return filterList != null && filterList.Exists(filter => filter != null && filter.filterType == filterType);
    }
}
