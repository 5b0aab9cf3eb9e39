using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A level's marker on the map. A click on an unlocked one makes its level the last played level
/// and loads the board; a long press on one shows the level's game mode.
/// </summary>
public class LevelMarker : MapMarker, IPointerClickHandler
{
	[SerializeField] private LevelMarkerForceTouchHandler _forceTouchHandler;

	void Start()
	{
		LevelMarkerData data = Region.GetRegionMarkerData(MarkerId) as LevelMarkerData;
		_label.text = data.DisplayNumber + (IsUnlocked ? "" : " (locked)");
		if (IsUnlocked)
		{
			_forceTouchHandler.SetEnabled(data.LevelId);
		}
		else
		{
			_forceTouchHandler.SetDisabled();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
		LevelMarkerData data = Region.GetRegionMarkerData(MarkerId) as LevelMarkerData;
		if (data == null || !IsUnlocked)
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
