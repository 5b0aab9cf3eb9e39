using I2.Loc;

/// <summary>
/// A landmark's marker on the map, labelled with its name and whether it is locked or built.
/// </summary>
public class BuildableMarker : MapMarker
{
	void Start()
	{
		BuildableMarkerData data = Region.GetRegionMarkerData(MarkerId) as BuildableMarkerData;
		bool built = SingletonGameObject<PlayerPersistenceManager>.Instance.DoesPlayerOwnBuildable(data.BuildableItemName);
		_label.text = ScriptLocalization.Get(data.LocalizedNameKey) + (built ? " (built)" : IsUnlocked ? "" : " (locked)");
	}
}
