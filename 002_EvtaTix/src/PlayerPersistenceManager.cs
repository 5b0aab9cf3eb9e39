using System;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.Utilities;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's state kept across runs in PlayerPrefs: levels completed per difficulty, the last
/// played level, the current region and map marker, quests completed and claimed, the tutorial
/// sequences seen, and the sound and music settings. It also applies the inventory the server sends to the store data.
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
    private const string SEEN_SEQUENCES_KEY = "PLAYER_SEEN_SEQUENCES";

    // A new player starts at the first level (region 1, level 1, on marker 1) at the first difficulty.
    private const int FIRST_LEVEL_ID = 101;
    private const int FIRST_LEVEL_MARKER_ID = 1;
    private const int FIRST_DIFFICULTY = 1;

    // Level id -> the difficulties completed.
    private Dictionary<int, HashSet<int>> _completedLevels = new Dictionary<int, HashSet<int>>();
    private HashSet<string> _completedQuests = new HashSet<string>();
    private HashSet<string> _claimedQuests = new HashSet<string>();
    private HashSet<int> _seenSequences = new HashSet<int>();
    private int _currentRegionId;
    private int _markerId;
    private bool _soundDisabled;
    private bool _musicDisabled;

    public PlayerProfile PlayerProfile { get; private set; }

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
    /// Records a won level at a difficulty. When it is the last played level, that level's
    /// PreviouslyCompleted tells whether it had been won at this difficulty before, and the map
    /// plays the level-win transition only for a first win.
    /// </summary>
    public void ReportLevelCompleted(int levelId, int difficulty)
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

        SaveProgress();
        Events.Instance.Raise(new PlayerProgressionUpdatedEvent());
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
    /// Records the quest as claimed, and so as completed, then calls onClaimed.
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

        if (onClaimed != null)
            onClaimed();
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
        _soundDisabled = PlayerPrefs.GetInt(SOUND_DISABLED_KEY, 0) != 0;
        _musicDisabled = PlayerPrefs.GetInt(MUSIC_DISABLED_KEY, 0) != 0;
        _currentRegionId = PlayerPrefs.GetInt(CURRENT_REGION_KEY, Constants.DefaultRegionId);
        _markerId = PlayerPrefs.GetInt(MARKER_ID_KEY, 0);
        _completedLevels = LoadJson(LEVEL_PROGRESS_KEY, _completedLevels);
        _completedQuests = LoadJson(COMPLETED_QUESTS_KEY, _completedQuests);
        _claimedQuests = LoadJson(CLAIMED_QUESTS_KEY, _claimedQuests);
        _seenSequences = LoadJson(SEEN_SEQUENCES_KEY, _seenSequences);
        LastPlayedLevel = LoadJson(LAST_PLAYED_LEVEL_KEY, new LevelInfo
        {
            LevelId = FIRST_LEVEL_ID,
            MarkerId = FIRST_LEVEL_MARKER_ID,
            Difficulty = FIRST_DIFFICULTY
        });
        PlayerProfile = new PlayerProfile(string.Empty, string.Empty, 0, 0, 0, string.Empty);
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
