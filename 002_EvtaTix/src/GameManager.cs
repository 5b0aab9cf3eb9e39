using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// The start of the game, in the Startup scene: it creates the services every screen uses, starts
/// sign-in and the game-data download, and goes to the map once the region data is in.
/// </summary>
public class GameManager : PersistentSingletonGameObject<GameManager>
{
    [SerializeField]
    private bool _isLowEndDevices;

    public AuthManager AuthManager { get; private set; }
    public RegionDataManager RegionDataManager { get; private set; }
    public FeatureGates FeatureGates { get; private set; }
    public GameStoreData StoreData { get; private set; }

    public bool IsLowEndDevices { get { return _isLowEndDevices; } }

    public string ClientDisplayVersion { get { return Application.version; } }

    public override void Awake()
    {
        base.Awake();
        DebugLog.Init(true);

        AuthManager = new AuthManager();
        RegionDataManager = new RegionDataManager();
        FeatureGates = new FeatureGates();
        StoreData = new GameStoreData();
    }

    private void Start()
    {
        StartUp();
    }

    private void StartUp()
    {
        Events.Instance.AddListener<RegionDataUpdatedEvent>(OnRegionDataUpdated);
        AuthManager.Init();
        RegionDataManager.LoadLatestData();

        Events.Instance.Raise(new AppEvent(AppEvent.Type.Open));
        Events.Instance.Raise(new StartupCompleteEvent());
        DebugLog.Log("Start-up complete");
    }

    private void OnRegionDataUpdated(RegionDataUpdatedEvent msg)
    {
        // Only the first region data after a start goes on to the map; later updates stay put.
        Events.Instance.RemoveListener<RegionDataUpdatedEvent>(OnRegionDataUpdated);
        SingletonGameObject<GameSceneManager>.Instance.LoadCurrentMapScene();
    }

    /// <summary>
    /// Tells every service to drop its session state, then runs the start-up again.
    /// </summary>
    public void RestartApplication()
    {
        Events.Instance.Raise(new ApplicationRestartEvent());
        StartUp();
    }

    private void OnApplicationPause(bool paused)
    {
        Events.Instance.Raise(new AppEvent(paused ? AppEvent.Type.Close : AppEvent.Type.Open));
    }

    private void OnApplicationQuit()
    {
        Events.Instance.Raise(new AppEvent(AppEvent.Type.Close));
    }
}
