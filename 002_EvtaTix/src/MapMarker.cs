using UnityEngine;

/// <summary>
/// A marker placed on a region's map.
/// </summary>
public class MapMarker : MonoBehaviour
{
}
