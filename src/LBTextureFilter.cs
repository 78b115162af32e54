using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A filter that restricts where a terrain texture is applied
/// </summary>
public class LBTextureFilter
{
    /// <summary>Kinds of texture filter</summary>
    public enum FilterType
    {
        Area
    }

    /// <summary>How a filter combines with the filters before it</summary>
    public enum FilterMode
    {
        AND,
        OR
    }

    /// <summary>The kind of filter</summary>
    public FilterType filterType = FilterType.Area;
    /// <summary>How the filter combines with the filters before it</summary>
    public FilterMode filterMode = FilterMode.AND;
    /// <summary>The area (world space, x along X and y along Z) of an Area filter</summary>
    public Rect areaRect;

    /// <summary>
    /// Does the list (which may be null) hold a filter of the type?
    /// </summary>
    public static bool Contains(List<LBTextureFilter> filterList, FilterType filterType)
    {
        // A null list gives false instead of throwing, and null entries are skipped. An empty
        // list, or one with no filter of the type, also gives false.
        return filterList != null && filterList.Exists(filter => filter != null && filter.filterType == filterType);
    }
}
