using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A level's marker on the map. A click on an unlocked one makes its level the last played level
/// and loads the board, logged in to Facebook once the friends' scores that the board's race runs
/// against are fetched; a long press on one shows the level's game mode.
/// </summary>
public class LevelMarker : MapMarker, IPointerClickHandler
{
	[SerializeField] private LevelMarkerForceTouchHandler _forceTouchHandler;

	protected override void Start()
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
		GameManager game = SingletonGameObject<GameManager>.Instance;
		GameSceneManager scenes = SingletonGameObject<GameSceneManager>.Instance;
		if (game.AuthManager.IsFacebookLoggedIn)
		{
			game.LeaderboardManager.FetchLeaderboard(data.LevelId, scenes.LoadBoardScene);
		}
		else
		{
			scenes.LoadBoardScene();
		}
	}
}
