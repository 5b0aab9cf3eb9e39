using EvtaTix.Store;
using I2.Loc;
using UnityEngine.EventSystems;

/// <summary>
/// A landmark's marker on the map, labelled with its name and whether it is locked or built. A
/// click on a built one shows its photo and fun fact; on an unlocked one, it is built when the
/// player can afford its bundle, which the server applies.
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

	protected override void Start()
	{
		SetLabel();
	}

	private void SetLabel()
	{
		_label.text = ScriptLocalization.Get(Data.LocalizedNameKey) + (IsBuilt ? " (built)" : IsUnlocked ? "" : " (locked)");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (IsBuilt)
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<OwnedBuildablePopupController>(null, true).Init(Data);
		}
		else if (IsUnlocked && GameStoreData.Instance.CanAffordBundle(GameStoreUtils.GetCostBundleItemIdForBuildable(Data.BuildableItemName)))
		{
			SingletonGameObject<PlayerPersistenceManager>.Instance.RequestBundle(GameStoreUtils.GetCostBundleItemIdForBuildable(Data.BuildableItemName), () =>
			{
				Events.Instance.Raise(new BuildableBuiltEvent(Region.DataId, MarkerId));
			});
		}
	}
}
