/*
 * Shows a region's map download progress and loads the map once its scene is cached. Init(int)
 * looks up the region and arms a one-shot completion action. Update then polls progress each
 * frame, scaling the reported value by 100 and truncating it (0.374 gives 37), and runs LoadMap
 * the first time the scene reports cached. A failed load or a cancel with no current region
 * requests the default region's map.
 */
using System;
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class MapDownloadPopupController : PopupController
{
	[SerializeField] private Text _mapNameText;
	[SerializeField] private Progressbar _progressBar;
	private RegionData _regionData;
	private Action _onDownloadComplete;

	public void Init(int regionId)
	{
		_regionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(regionId);
		// Returning here leaves the region null. When Update runs, it then logs an error and
		// closes the popup.
		if (_regionData == null)
		{
			DebugLog.LogError("Region data not initialized for map download progress UI: " + regionId);
			return;
		}

		_mapNameText.text = ScriptLocalization.Get(_regionData.Name);
		_progressBar.Value = 0;
		_onDownloadComplete = LoadMap;

		Init();
	}

	public override void Update()
	{
		if (_regionData == null)
		{
			DebugLog.LogError(
				"Map download progress UI does not define region id. Closing");
			ClosePopup();
			return;
		}
		base.Update();
		if (_progressBar != null)
		{
			int progress = (int) (SingletonGameObject<GameSceneManager>.Instance
				.GetSceneDownloadProgress(_regionData.SceneName) * 100);
			_progressBar.Value = progress;
		}

		if (_onDownloadComplete != null &&
		    SingletonGameObject<GameSceneManager>.Instance.IsMapSceneCached(
			    _regionData.SceneName))
		{
			_onDownloadComplete.Invoke();
			// Cleared after the call so the map loads only once, even though Update keeps running
			// until the popup closes.
			_onDownloadComplete = null;
		}
	}

	public void LoadMap()
	{
		if (!SingletonGameObject<GameSceneManager>.Instance.IsMapSceneCached(
			    _regionData.SceneName))
		{
			DebugLog.LogError("Map scene not ready: " + _regionData.SceneName);
			return;
		}

		if (!SingletonGameObject<GameSceneManager>.Instance.LoadMapSceneIfAvailable(
			    _regionData.DataId))
		{
			DebugLog.LogError("Could not load map even after we thought it was cached");
			// A failed load falls back to OnCancel, which loads the default region when the player
			// has none.
			OnCancel();
			return;
		}
		ClosePopup();
	}

	public override void OnCancel()
	{
		// With no current region set, the default region's map is requested before the popup
		// closes.
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion == null)
		{
			SingletonGameObject<GameSceneManager>.Instance.LoadMapSceneIfAvailable(
				Constants.DefaultRegionId);
		}
		base.OnCancel();
	}
}
