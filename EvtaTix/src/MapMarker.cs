using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A marker placed on a region's map: MarkerId names its marker in the current region's data, and
/// its label tells what it is and whether it is locked, again after a landmark is built.
/// </summary>
public abstract class MapMarker : MonoBehaviour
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

	protected abstract void Start();

	void OnEnable()
	{
		Events.Instance.AddListener<BuildableBuiltEvent>(OnBuildableBuilt);
	}

	void OnDisable()
	{
		Events.Instance.RemoveListener<BuildableBuiltEvent>(OnBuildableBuilt);
	}

	private void OnBuildableBuilt(BuildableBuiltEvent evt)
	{
		Start();
	}
}
