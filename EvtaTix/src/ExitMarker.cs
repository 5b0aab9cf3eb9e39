using I2.Loc;
using UnityEngine.EventSystems;

/// <summary>
/// A way out of the region's map, labelled with the region it leads to. A click on one whose
/// dependency is met loads that region's map.
/// </summary>
public class ExitMarker : MapMarker, IPointerClickHandler
{
	private ExitMarkerData Data
	{
		get { return Region.GetRegionMarkerData(MarkerId) as ExitMarkerData; }
	}

	protected override void Start()
	{
		RegionData target = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(Data.TargetRegionId);
		_label.text = ScriptLocalization.Get(target.Name) + (IsUnlocked ? "" : " (locked)");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!IsUnlocked)
		{
			return;
		}

		// The new map has no marker to show the player at.
		SingletonGameObject<PlayerPersistenceManager>.Instance.MarkerId = 0;
		SingletonGameObject<GameSceneManager>.Instance.LoadMapSceneIfAvailable(Data.TargetRegionId);
	}
}
