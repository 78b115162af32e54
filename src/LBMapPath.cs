using UnityEngine;

/// <summary>
/// A path placed in the scene, used by map path layers
/// </summary>
public class LBMapPath : MonoBehaviour
{
    /// <summary>The path</summary>
    public LBPath lbPath = new LBPath();
}
