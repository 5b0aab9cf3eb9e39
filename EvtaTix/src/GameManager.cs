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
    public QuestManager QuestManager { get; private set; }
    public LeaderboardManager LeaderboardManager { get; private set; }
    public FeatureGates FeatureGates { get; private set; }
    public GameStoreData StoreData { get; private set; }
    public DisplayInventoryManager DisplayInventoryManager { get; private set; }
    public GuildManager GuildManager { get; private set; }
    public MailManager MailManager { get; private set; }

    private OfflineNoticePopupController _offlineNotice;

    public bool IsLowEndDevices { get { return _isLowEndDevices; } }

    public string ClientDisplayVersion { get { return Application.version; } }

    public override void Awake()
    {
        base.Awake();
        DebugLog.Init(true);

        AuthManager = new AuthManager();
        RegionDataManager = new RegionDataManager();
        QuestManager = new QuestManager();
        LeaderboardManager = new LeaderboardManager();
        FeatureGates = new FeatureGates();
        StoreData = new GameStoreData();
        DisplayInventoryManager = new DisplayInventoryManager();
        GuildManager = new GuildManager();
        MailManager = new MailManager();
        Events.Instance.AddListener<AuthEvent>(OnAuth);
    }

    private void Start()
    {
        StartUp();
    }

    private void StartUp()
    {
        Events.Instance.AddListener<RegionDataUpdatedEvent>(OnRegionDataUpdated);
        Events.Instance.AddListener<TransactionErrorEvent>(OnStartUpError);
        AuthManager.Init();
        RegionDataManager.LoadLatestData();

        Events.Instance.Raise(new AppEvent(AppEvent.Type.Open));
        Events.Instance.Raise(new StartupCompleteEvent());
        DebugLog.Log("Start-up complete");
    }

    // Each sign-in (start and restart) loads the player's guild.
    private void OnAuth(AuthEvent msg)
    {
        if (msg.EventType == AuthEvent.Type.CognitoAuthComplete)
        {
            GuildManager.GetPlayerGuild();
        }
    }

    private void OnRegionDataUpdated(RegionDataUpdatedEvent msg)
    {
        // Only the first region data after a start goes on to the map; later updates stay put.
        Events.Instance.RemoveListener<RegionDataUpdatedEvent>(OnRegionDataUpdated);
        Events.Instance.RemoveListener<TransactionErrorEvent>(OnStartUpError);
        SingletonGameObject<GameSceneManager>.Instance.LoadCurrentMapScene();
    }

    /// <summary>
    /// The game cannot go on without its data: one offline notice stands until the player retries
    /// the download. A guild's errors are the guild's own.
    /// </summary>
    private void OnStartUpError(TransactionErrorEvent msg)
    {
        if (_offlineNotice != null || msg.Context == ErrorContext.Guild)
        {
            return;
        }

        _offlineNotice = SingletonGameObject<UIManager>.Instance.OpenPopup<OfflineNoticePopupController>(null, true);
        _offlineNotice.Init(null, RegionDataManager.LoadLatestData);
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
