using UnityEngine;

/// <summary>
/// Marks a GameObject that holds the prefabs placed on a landscape, so that they can be found and removed
/// </summary>
public class LBPrefabItem : MonoBehaviour
{
}
