using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A level's marker on the map. A click on an unlocked one makes its level the last played level
/// and loads the board.
/// </summary>
public class LevelMarker : MapMarker, IPointerClickHandler
{
	public int MarkerId;

	[SerializeField] private Text _label;

	void Start()
	{
		RegionData region = SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion;
		LevelMarkerData data = region.GetRegionMarkerData(MarkerId) as LevelMarkerData;
		_label.text = data.DisplayNumber + (region.IsMarkerDependencyMet(MarkerId) ? "" : " (locked)");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
		LevelMarkerData data = player.CurrentRegion.GetRegionMarkerData(MarkerId) as LevelMarkerData;
		if (data == null || !player.CurrentRegion.IsMarkerDependencyMet(MarkerId))
		{
			return;
		}

		player.LastPlayedLevel.LevelId = data.LevelId;
		player.LastPlayedLevel.MarkerId = MarkerId;
		player.LastPlayedLevel.Success = false;
		player.MarkerId = MarkerId;
		SingletonGameObject<GameSceneManager>.Instance.LoadBoardScene();
	}
}
