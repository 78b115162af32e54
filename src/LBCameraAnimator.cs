using UnityEngine;

/// <summary>
/// The camera that flies over the landscape
/// </summary>
public class LBCameraAnimator : MonoBehaviour
{
}
