using I2.Loc;
using UnityEngine.EventSystems;

/// <summary>
/// A landmark's marker on the map, labelled with its name and whether it is locked or built. A
/// click on a built one shows its photo and fun fact.
/// </summary>
public class BuildableMarker : MapMarker, IPointerClickHandler
{
	private BuildableMarkerData Data
	{
		get { return Region.GetRegionMarkerData(MarkerId) as BuildableMarkerData; }
	}

	private bool IsBuilt
	{
		get { return SingletonGameObject<PlayerPersistenceManager>.Instance.DoesPlayerOwnBuildable(Data.BuildableItemName); }
	}

	void Start()
	{
		_label.text = ScriptLocalization.Get(Data.LocalizedNameKey) + (IsBuilt ? " (built)" : IsUnlocked ? "" : " (locked)");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (IsBuilt)
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<OwnedBuildablePopupController>(null, true).Init(Data);
		}
	}
}
