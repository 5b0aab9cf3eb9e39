using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A marker placed on a region's map: MarkerId names its marker in the current region's data, and
/// its label tells what it is and whether it is locked.
/// </summary>
public class MapMarker : MonoBehaviour
{
	public int MarkerId;

	[SerializeField] protected Text _label;

	protected RegionData Region
	{
		get { return SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion; }
	}

	protected bool IsUnlocked
	{
		get { return Region.IsMarkerDependencyMet(MarkerId); }
	}
}
