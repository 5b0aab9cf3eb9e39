using System.Collections;
using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the map scene of a region behind the transition screen and keeps track of which kind of
/// scene is showing. Map scenes ship with the game, so a registered map scene is always cached.
/// </summary>
public class GameSceneManager : PersistentSingletonGameObject<GameSceneManager>
{
    public enum SceneType
    {
        Startup,
        Map,
        Board,
    }

    private const string BoardSceneName = "BoardScene";

    private readonly Dictionary<string, int> _regionIdByMapScene = new Dictionary<string, int>();

    public SceneType CurrentSceneType { get; private set; }

    public void RegisterMapScene(RegionData regionData)
    {
        _regionIdByMapScene[regionData.SceneName] = regionData.DataId;
    }

    public bool IsMapSceneCached(string sceneName)
    {
        return _regionIdByMapScene.ContainsKey(sceneName);
    }

    public float GetSceneDownloadProgress(string sceneName)
    {
        return IsMapSceneCached(sceneName) ? 1f : 0f;
    }

    /// <summary>
    /// Makes the region current and loads its map, when its scene is there.
    /// </summary>
    public bool LoadMapSceneIfAvailable(int regionId)
    {
        RegionData regionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(regionId);
        if (regionData == null || !IsMapSceneCached(regionData.SceneName))
        {
            DebugLog.LogWarning("Map scene not available for region " + regionId);
            return false;
        }

        SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion = regionData;
        LoadCurrentMapScene();
        return true;
    }

    public void LoadHighestAvailableMapScene()
    {
        LoadMapSceneIfAvailable(SingletonGameObject<GameManager>.Instance.RegionDataManager.GetHighestUnlockedRegionId());
    }

    /// <summary>
    /// The loading screen may already be up (leaving a board); it then stays up until the map is
    /// loaded.
    /// </summary>
    public void LoadCurrentMapScene(bool loadingScreenShown = false)
    {
        string sceneName = SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.SceneName;
        if (!TransitionScreenUI.Exists)
        {
            StartCoroutine(LoadScene(sceneName, SceneType.Map));
            return;
        }

        TransitionScreenUI.Instance.ChangeHintImageToMap();
        TransitionScreenUI.Instance.ShowLoadingScreen(() => StartCoroutine(LoadScene(sceneName, SceneType.Map)));
    }

    /// <summary>
    /// Loads the board of PlayerPersistenceManager.LastPlayedLevel behind the loading screen.
    /// </summary>
    public void LoadBoardScene()
    {
        TransitionScreenUI.Instance.ShowLoadingScreen(() => StartCoroutine(LoadScene(BoardSceneName, SceneType.Board)));
    }

    private IEnumerator LoadScene(string sceneName, SceneType sceneType)
    {
        yield return SceneManager.LoadSceneAsync(sceneName);
        // A club set during start-up gets its current event with the first map.
        if (CurrentSceneType == SceneType.Startup && SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild != null)
        {
            SingletonGameObject<GameManager>.Instance.GuildManager.FetchCurrentGuildEvent();
        }
        CurrentSceneType = sceneType;
        if (TransitionScreenUI.Exists)
        {
            TransitionScreenUI.Instance.HideLoadingScreen();
        }
    }
}
