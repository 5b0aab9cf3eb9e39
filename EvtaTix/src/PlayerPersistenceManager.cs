using System;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.LevelEditor;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's state kept across runs in PlayerPrefs: levels completed per difficulty, the last
/// played level, the current region and map marker, quests completed and claimed, the tutorial
/// sequences seen, the lives, and the sound and music settings. A lost level spends a life, and a
/// life comes back every LIFE_MINUTES (the lives clock) or with a friend's gift up to the maximum,
/// which a Life Lifter raises. The inventory is the server's: it is fetched at each sign-in, bundles are applied by
/// the server, and its answers are applied to the store data.
/// </summary>
public class PlayerPersistenceManager : SingletonGameObject<PlayerPersistenceManager>
{
    // Keys of the parameters of a fly-by notification's message template.
    public const string NOTIFICATION_REGION_KEY = "REGION_ID";
    public const string NOTIFICATION_DATA_KEY = "DATA";

    private const string SOUND_DISABLED_KEY = "PLAYER_SOUND_DISABLED";
    private const string MUSIC_DISABLED_KEY = "PLAYER_MUSIC_DISABLED";
    private const string LEVEL_PROGRESS_KEY = "PLAYER_LEVEL_PROGRESS";
    private const string LAST_PLAYED_LEVEL_KEY = "PLAYER_LAST_PLAYED_LEVEL";
    private const string CURRENT_REGION_KEY = "PLAYER_CURRENT_REGION";
    private const string MARKER_ID_KEY = "PLAYER_MARKER_ID";
    private const string COMPLETED_QUESTS_KEY = "PLAYER_COMPLETED_QUESTS";
    private const string CLAIMED_QUESTS_KEY = "PLAYER_CLAIMED_QUESTS";
    private const string LIVES_KEY = "PLAYER_LIVES";
    private const string VEHICLE_KEY = "PLAYER_VEHICLE";
    private const string LIVES_CLOCK_ID = "LIVES";

    private const int MAX_LIVES = 5;
    private const int LIFE_LIFTER_LIVES = 3;
    private const int LIFE_MINUTES = 30;
    private const int MOVES_PER_PACK = 5;
    private const string COMPLETED_EVENT_QUESTS_KEY = "PLAYER_COMPLETED_EVENT_QUESTS";
    private const string CLAIMED_EVENT_QUESTS_KEY = "PLAYER_CLAIMED_EVENT_QUESTS";
    private const string SEEN_SEQUENCES_KEY = "PLAYER_SEEN_SEQUENCES";

    // A new player starts at the first level (region 1, level 1, on marker 1) at the first difficulty.
    private const int FIRST_LEVEL_ID = 101;
    private const int FIRST_LEVEL_MARKER_ID = 1;
    private const int FIRST_DIFFICULTY = 1;

    // Level id -> the difficulties completed.
    private Dictionary<int, HashSet<int>> _completedLevels = new Dictionary<int, HashSet<int>>();
    private HashSet<string> _completedQuests = new HashSet<string>();
    private HashSet<string> _claimedQuests = new HashSet<string>();
    private PlayerClock _livesClock;
    // Guild event quests as "<eventId>/<questId>".
    private HashSet<string> _completedEventQuests = new HashSet<string>();
    private HashSet<string> _claimedEventQuests = new HashSet<string>();
    private Coroutine _guildEventExpiration;
    private HashSet<int> _seenSequences = new HashSet<int>();
    private int _currentRegionId;
    private int _markerId;
    private bool _soundDisabled;
    private bool _musicDisabled;

    public PlayerProfile PlayerProfile { get; private set; }

    public PlayerLives PlayerLives { get; private set; }

    public bool HasLives { get { return PlayerLives.CurrentNumLives > 0; } }

    public bool HasMaxLives { get { return PlayerLives.CurrentNumLives >= MAX_LIVES + PlayerLives.LifeLifterLives; } }

    public bool HasLifeLifter { get { return PlayerLives.LifeLifterLives > 0; } }

    /// <summary>
    /// The player's guild, membership and guild rank as GuildManager last loaded them; null when
    /// the player is in no guild.
    /// </summary>
    public PlayerGuild PlayerGuild { get; set; }

    /// <summary>
    /// The level the player last started. The board reads which level to build from it; the win
    /// popup reads and clears its flags.
    /// </summary>
    public LevelInfo LastPlayedLevel { get; private set; }

    /// <summary>
    /// The region whose map the player is on, or null when there is none (or its data is not
    /// loaded). A new player's region is the default region.
    /// </summary>
    public RegionData CurrentRegion
    {
        get
        {
            if (_currentRegionId == 0 || !SingletonGameObject<GameManager>.Exists)
                return null;
            return SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(_currentRegionId);
        }
        set
        {
            _currentRegionId = value != null ? value.DataId : 0;
            PlayerPrefs.SetInt(CURRENT_REGION_KEY, _currentRegionId);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The map marker to show the player at when a map loads; 0 for none.
    /// </summary>
    public int MarkerId
    {
        get { return _markerId; }
        set
        {
            _markerId = value;
            PlayerPrefs.SetInt(MARKER_ID_KEY, _markerId);
            PlayerPrefs.Save();
        }
    }

    public bool SoundDisabled
    {
        get { return _soundDisabled; }
        set
        {
            if (_soundDisabled == value)
                return;

            _soundDisabled = value;
            PlayerPrefs.SetInt(SOUND_DISABLED_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Events.Instance.Raise(new PlayerSoundDisabledEvent(value));
        }
    }

    public bool MusicDisabled
    {
        get { return _musicDisabled; }
        set
        {
            if (_musicDisabled == value)
                return;

            _musicDisabled = value;
            PlayerPrefs.SetInt(MUSIC_DISABLED_KEY, value ? 1 : 0);
            PlayerPrefs.Save();
            Events.Instance.Raise(new PlayerMusicDisabledEvent(value));
        }
    }

    public bool HasPlayerCompletedLevel(int levelId)
    {
        HashSet<int> difficulties;
        return _completedLevels.TryGetValue(levelId, out difficulties) && difficulties.Count > 0;
    }

    public bool HasPlayerCompletedLevelAtDifficulty(int levelId, int difficulty)
    {
        HashSet<int> difficulties;
        return _completedLevels.TryGetValue(levelId, out difficulties) && difficulties.Contains(difficulty);
    }

    public bool HasPlayerMadeAnyProgress()
    {
        return _completedLevels.Count > 0;
    }

    /// <summary>
    /// Records a won level at a difficulty, and reports it with its score to the server. When it
    /// is the last played level, that level's PreviouslyCompleted tells whether it had been won at
    /// this difficulty before, and the map plays the level-win transition only for a first win.
    /// </summary>
    public void ReportLevelCompleted(int levelId, int difficulty, int score = 0)
    {
        bool previouslyCompleted = HasPlayerCompletedLevelAtDifficulty(levelId, difficulty);
        if (LastPlayedLevel.LevelId == levelId && LastPlayedLevel.Difficulty == difficulty)
        {
            LastPlayedLevel.Success = true;
            LastPlayedLevel.PreviouslyCompleted = previouslyCompleted;
            LastPlayedLevel.PlayTransitionOnLevelWin = !previouslyCompleted;
        }

        HashSet<int> difficulties;
        if (!_completedLevels.TryGetValue(levelId, out difficulties))
        {
            difficulties = new HashSet<int>();
            _completedLevels.Add(levelId, difficulties);
        }
        difficulties.Add(difficulty);
        RecordCompletedQuests(levelId);

        SaveProgress();
        Events.Instance.Raise(new PlayerProgressionUpdatedEvent());
        PlayerTransactionManager.Instance.ReportLevelCompleted(levelId, difficulty, score, ApplyInventory);
    }

    /// <summary>
    /// Records as completed each level quest of the won level's region that the win completes.
    /// </summary>
    private void RecordCompletedQuests(int levelId)
    {
        RegionData region;
        LevelMarkerData marker;
        SingletonGameObject<GameManager>.Instance.RegionDataManager.GetRegionAndMarkerDataForLevelId(levelId, out region, out marker);
        if (region == null)
            return;

        foreach (RegionQuestData quest in region.Quests)
        {
            if (quest is RegionLevelQuestData && !HasCompletedQuest(quest.QuestId) && quest.CanBeCompleted())
            {
                _completedQuests.Add(quest.QuestId);
                Events.Instance.Raise(new QuestCompletedEvent(quest.QuestId));
            }
        }
    }

    public bool HasCompletedQuest(string questId)
    {
        return _completedQuests.Contains(questId) || _claimedQuests.Contains(questId);
    }

    public bool HasClaimedQuest(string questId)
    {
        return _claimedQuests.Contains(questId);
    }

    /// <summary>
    /// Records the quest as claimed, and so as completed, and claims its reward on the server:
    /// onClaimed once the reward is in the inventory, onError when the server refuses (a claim
    /// made before).
    /// </summary>
    public void ReportClaimQuest(string questId, Action onClaimed = null, Action onError = null)
    {
        if (string.IsNullOrEmpty(questId))
        {
            DebugLog.LogError("Trying to claim a quest without an id");
            if (onError != null)
                onError();
            return;
        }

        _completedQuests.Add(questId);
        _claimedQuests.Add(questId);
        SaveProgress();
        Events.Instance.Raise(new PlayerProgressionUpdatedEvent());

        PlayerTransactionManager.Instance.ClaimQuest(questId, InventoryReply("Quest " + questId + " not claimed", onClaimed, onError));
    }

    public bool HasCompletedEventQuest(string eventId, string questId)
    {
        string key = eventId + "/" + questId;
        return _completedEventQuests.Contains(key) || _claimedEventQuests.Contains(key);
    }

    public bool HasClaimedEventQuest(string eventId, string questId)
    {
        return _claimedEventQuests.Contains(eventId + "/" + questId);
    }

    /// <summary>
    /// Tells the server the player met the event quest's requirements, then records it as completed
    /// and takes the inventory it answers with (so the reward lists see the quest claimable).
    /// </summary>
    public void ReportCompletedEventQuest(string eventId, string questId)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.ReportEventQuestComplete(eventId, questId, (TransactionResult result) =>
        {
            if (!result.Successful)
            {
                DebugLog.LogWarning("Event quest " + questId + " not completed: " + result);
                return;
            }

            _completedEventQuests.Add(eventId + "/" + questId);
            SaveProgress();
            ParsePlayerInventory(result.Data);
        });
    }

    /// <summary>
    /// Records the event quest as claimed and claims its reward on the server, which gives it once;
    /// the reward's inventory then comes in. The event region's own quests, listed with the event's,
    /// are claimed as any region quest.
    /// </summary>
    public void ReportClaimEventQuest(string eventId, string questId)
    {
        if (!SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent().UserQuests.Exists(quest => quest.Id == questId))
        {
            ReportClaimQuest(questId);
            return;
        }

        _claimedEventQuests.Add(eventId + "/" + questId);
        SaveProgress();

        SingletonGameObject<GuildTransactionManager>.Instance.ReportEventQuestClaim(eventId, questId, InventoryReply("Event quest " + questId + " not claimed", null, null));
    }

    /// <summary>
    /// Raises GuildEventExpiredEvent when the server time reaches the end of the current guild
    /// event: on the next frame when it has already passed. A later call replaces the wait.
    /// </summary>
    public void CheckForGuildEventExpiration(DateTime endTime)
    {
        if (_guildEventExpiration != null)
            StopCoroutine(_guildEventExpiration);
        _guildEventExpiration = StartCoroutine(WaitForGuildEventExpiration(endTime));
    }

    private IEnumerator WaitForGuildEventExpiration(DateTime endTime)
    {
        do
        {
            yield return new WaitForSeconds(1f);
        } while (SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime < endTime);

        _guildEventExpiration = null;
        Events.Instance.Raise(new GuildEventExpiredEvent());
    }

    public bool HasSeenSequence(int sequenceId)
    {
        return _seenSequences.Contains(sequenceId);
    }

    public void ReportSequenceSeen(int sequenceId)
    {
        _seenSequences.Add(sequenceId);
        SaveProgress();
    }

    /// <summary>
    /// True when the player's inventory holds the buildable.
    /// </summary>
    public bool DoesPlayerOwnBuildable(string buildableItemName)
    {
        if (string.IsNullOrEmpty(buildableItemName) || !SingletonGameObject<GameManager>.Exists)
            return false;

        string itemId = buildableItemName.ToUpper();
        return GameStoreData.Instance.ItemExists(itemId) && GameStoreData.Instance.GetItemBalance(itemId) > 0;
    }

    /// <summary>
    /// Asks the server to apply the bundle. Its answer becomes the store data's inventory before
    /// onApplied; a refusal calls onError.
    /// </summary>
    public void RequestBundle(string bundleId, Action onApplied = null, Action onError = null)
    {
        PlayerTransactionManager.Instance.ApplyBundle(bundleId, InventoryReply("Bundle " + bundleId + " not applied", onApplied, onError));
    }

    // A server answer with the inventory: it becomes the store data's before onDone; a refusal is
    // logged as failure and calls onError.
    private Action<TransactionResult> InventoryReply(string failure, Action onDone, Action onError)
    {
        return (TransactionResult result) =>
        {
            if (!result.Successful)
            {
                DebugLog.LogWarning(failure + ": " + result);
                if (onError != null)
                    onError();
                return;
            }

            ParsePlayerInventory(result.Data);
            if (onDone != null)
                onDone();
        };
    }

    /// <summary>
    /// Rides an owned vehicle from now on: a new profile and a PlayerProfileUpdatedEvent.
    /// </summary>
    public void EquipVehicle(string vehicleId)
    {
        if (!VehicleUtilities.IsOwned(vehicleId))
        {
            DebugLog.LogWarning("Cannot equip a vehicle not owned: " + vehicleId);
            return;
        }

        long lastLogin = PlayerProfile.LastLoginTime == DateTime.MinValue ? 0 : (long)(PlayerProfile.LastLoginTime - PlayerClockManager.DateTimeFromMillisFromEpoch(0)).TotalMilliseconds;
        PlayerProfile = new PlayerProfile(PlayerProfile.Name, PlayerProfile.FacebookId, PlayerProfile.CurrentCardNumber, PlayerProfile.DaysLoggedIn, lastLogin, vehicleId);
        PlayerPrefs.SetString(VEHICLE_KEY, vehicleId);
        PlayerPrefs.Save();
        Events.Instance.Raise(new PlayerProfileUpdatedEvent());
    }

    /// <summary>
    /// Buys a moves pack on the server; the moves go to the board before onPurchased.
    /// </summary>
    public void RequestBuyMovesBundle(string bundleId, Action onPurchased, Action onError)
    {
        RequestBundle(bundleId, () =>
        {
            Events.Instance.Raise(new SessionEvent { AddMove = MOVES_PER_PACK });
            onPurchased();
        }, onError);
    }

    /// <summary>
    /// Buys full lives on the server: a PlayerLivesUpdatedEvent, or a TransactionErrorEvent.
    /// </summary>
    public void RequestRefillAllLives()
    {
        RequestBundle(Constants.RefillLivesBundleId, () => SetLives(MAX_LIVES + PlayerLives.LifeLifterLives), RaiseTransactionError);
    }

    /// <summary>
    /// Buys the Life Lifter on the server: its extra lives raise the maximum and are given at
    /// once. A PlayerLivesUpdatedEvent, or a TransactionErrorEvent.
    /// </summary>
    public void RequestBuyLifeLifter()
    {
        RequestBundle(Constants.LifeLifterBundleId, () =>
        {
            PlayerLives.LifeLifterLives = LIFE_LIFTER_LIVES;
            SetLives(PlayerLives.CurrentNumLives + LIFE_LIFTER_LIVES);
        }, RaiseTransactionError);
    }

    private void RaiseTransactionError()
    {
        Events.Instance.Raise(new TransactionErrorEvent());
    }

    // The lives clock runs only below the maximum.
    private void SetLives(int lives)
    {
        PlayerLives.CurrentNumLives = Math.Max(0, Math.Min(lives, MAX_LIVES + PlayerLives.LifeLifterLives));
        if (HasMaxLives)
            _livesClock.Pause();
        else
            _livesClock.Activate();
        PlayerPrefs.SetString(LIVES_KEY, JsonConvert.SerializeObject(PlayerLives));
        PlayerPrefs.Save();
        Events.Instance.Raise(new PlayerLivesUpdatedEvent());
    }

    // The clock's catch-up for the time away ticks while it is being made.
    private void OnLifeTick(PlayerClock clock, int lives)
    {
        _livesClock = clock;
        SetLives(PlayerLives.CurrentNumLives + lives);
    }

    private void OnLevelEvent(LevelEvent msg)
    {
        // A level of an event region spends the guild event's own lives (on retry), not these; a
        // level played in the editor spends none.
        if (msg.Type == LevelEvent.EventType.Fail && !LevelEditorManager.IsEditMode && !CurrentRegion.IsEvent)
            SetLives(PlayerLives.CurrentNumLives - 1);
    }

    // Each accepted gift of a life from a friend gives one.
    private void OnMailEvent(MailEvent msg)
    {
        if (msg.EventType == MailEvent.Type.SocialLivesConsumed)
            SetLives(PlayerLives.CurrentNumLives + msg.MessageIds.Count);
    }

    private void Start()
    {
        _livesClock = new PlayerClock(SingletonGameObject<PlayerClockManager>.Instance, LIVES_CLOCK_ID, TimeSpan.FromMinutes(LIFE_MINUTES), OnLifeTick, true);
        if (HasMaxLives)
            _livesClock.Pause();
    }

    private void Update()
    {
        _livesClock.Update(Time.unscaledDeltaTime);
        DateTime nextLife = SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime + _livesClock.CurrentTimeLeft;
        PlayerLives.NextLifeTimeMillis = (long)(nextLife - PlayerClockManager.DateTimeFromMillisFromEpoch(0)).TotalMilliseconds;
    }

    private void OnAuth(AuthEvent msg)
    {
        if (msg.EventType == AuthEvent.Type.CognitoAuthComplete)
        {
            PlayerTransactionManager.Instance.FetchInventory(ApplyInventory);
        }
    }

    private void ApplyInventory(TransactionResult result)
    {
        if (result.Successful)
            ParsePlayerInventory(result.Data);
    }

    /// <summary>
    /// Sets the balances of the store data to the inventory in the JSON, {"inventory":{"ITEM":n}}.
    /// Items not in it keep their balance.
    /// </summary>
    public void ParsePlayerInventory(string json)
    {
        PlayerInventory playerInventory = null;
        try
        {
            playerInventory = JsonConvert.DeserializeObject<PlayerInventory>(json);
        }
        catch (JsonException e)
        {
            DebugLog.LogError("Could not parse player inventory: " + e.Message);
        }

        if (playerInventory == null || playerInventory.inventory == null)
        {
            DebugLog.LogError("Player inventory has no inventory: " + json);
            return;
        }

        GameStoreData storeData = GameStoreData.Instance;
        foreach (KeyValuePair<string, int> item in playerInventory.inventory)
        {
            storeData.RegisterItem(item.Key);
            storeData.SetItemBalance(item.Key.ToUpper(), item.Value);
        }

        Events.Instance.Raise(new PlayerInventoryUpdatedEvent());
    }

    private void Awake()
    {
        Events.Instance.AddListener<AuthEvent>(OnAuth);
        Events.Instance.AddListener<LevelEvent>(OnLevelEvent);
        Events.Instance.AddListener<MailEvent>(OnMailEvent);
        _soundDisabled = PlayerPrefs.GetInt(SOUND_DISABLED_KEY, 0) != 0;
        _musicDisabled = PlayerPrefs.GetInt(MUSIC_DISABLED_KEY, 0) != 0;
        _currentRegionId = PlayerPrefs.GetInt(CURRENT_REGION_KEY, Constants.DefaultRegionId);
        _markerId = PlayerPrefs.GetInt(MARKER_ID_KEY, 0);
        _completedLevels = LoadJson(LEVEL_PROGRESS_KEY, _completedLevels);
        _completedQuests = LoadJson(COMPLETED_QUESTS_KEY, _completedQuests);
        _claimedQuests = LoadJson(CLAIMED_QUESTS_KEY, _claimedQuests);
        _completedEventQuests = LoadJson(COMPLETED_EVENT_QUESTS_KEY, _completedEventQuests);
        _claimedEventQuests = LoadJson(CLAIMED_EVENT_QUESTS_KEY, _claimedEventQuests);
        _seenSequences = LoadJson(SEEN_SEQUENCES_KEY, _seenSequences);
        LastPlayedLevel = LoadJson(LAST_PLAYED_LEVEL_KEY, new LevelInfo
        {
            LevelId = FIRST_LEVEL_ID,
            MarkerId = FIRST_LEVEL_MARKER_ID,
            Difficulty = FIRST_DIFFICULTY
        });
        PlayerLives = LoadJson(LIVES_KEY, new PlayerLives { CurrentNumLives = MAX_LIVES });
        PlayerProfile = new PlayerProfile(string.Empty, string.Empty, 0, 0, 0, PlayerPrefs.GetString(VEHICLE_KEY, string.Empty));
    }

    // LastPlayedLevel is changed in place by its readers, so it is saved again when the game
    // goes to the background or quits.
    private void OnApplicationPause(bool paused)
    {
        if (paused)
            SaveProgress();
    }

    private void OnApplicationQuit()
    {
        SaveProgress();
    }

    private void SaveProgress()
    {
        PlayerPrefs.SetString(LEVEL_PROGRESS_KEY, JsonConvert.SerializeObject(_completedLevels));
        PlayerPrefs.SetString(COMPLETED_QUESTS_KEY, JsonConvert.SerializeObject(_completedQuests));
        PlayerPrefs.SetString(CLAIMED_QUESTS_KEY, JsonConvert.SerializeObject(_claimedQuests));
        PlayerPrefs.SetString(COMPLETED_EVENT_QUESTS_KEY, JsonConvert.SerializeObject(_completedEventQuests));
        PlayerPrefs.SetString(CLAIMED_EVENT_QUESTS_KEY, JsonConvert.SerializeObject(_claimedEventQuests));
        PlayerPrefs.SetString(SEEN_SEQUENCES_KEY, JsonConvert.SerializeObject(_seenSequences));
        PlayerPrefs.SetString(LAST_PLAYED_LEVEL_KEY, JsonConvert.SerializeObject(LastPlayedLevel));
        PlayerPrefs.Save();
    }

    // The stored value of the key, or defaultValue when there is none or it cannot be read.
    private static T LoadJson<T>(string key, T defaultValue) where T : class
    {
        string json = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(json))
            return defaultValue;

        try
        {
            return JsonConvert.DeserializeObject<T>(json) ?? defaultValue;
        }
        catch (JsonException e)
        {
            DebugLog.LogError("Could not read stored " + key + ": " + e.Message);
            return defaultValue;
        }
    }

    private class PlayerInventory
    {
        public Dictionary<string, int> inventory = null;
    }
}
