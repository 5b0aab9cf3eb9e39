/*
 * Lists the player's own rewards for the current guild event, built from two sources: the level
 * quests of the event's region, whose progress is a count of completed levels, and the event's
 * user quests, whose progress comes from the player's item balances. Refresh rebuilds the whole
 * list from scratch. It runs on Start, on each later enable and on every
 * PlayerInventoryUpdatedEvent, but does nothing while the tab is inactive. AddEntryToList derives
 * each row's state from the quest's completed and claimed flags, and GetClaimButtonTransform finds
 * a built row by quest id.
 */
#region

using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using EvtaTix.Constants;

#endregion

/// <summary>
/// Tab for guild specific event, rewards that are for single players.
/// </summary>
public class GuildEventPersonalRewardTab : InteractableUIElement {
    #pragma warning disable

    /// <summary>
    /// The listview component
    /// </summary>
    [SerializeField] private GuildEventRewardListView _listView;

    private void Start() {
        Init();
        Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnInventoryUpdated);
        Refresh();
    }

    /// <summary>
    /// The first OnEnable comes before Start, which does the first refresh itself.
    /// </summary>
    public void OnEnable() {
        if (!HasInitialized) {
            return;
        }

        Refresh();
    }

    public override void OnDestroy() {
        ClearList();
        base.OnDestroy();
        Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnInventoryUpdated);
    }

    /// <summary>
    /// Any inventory change can move user-quest progress, so the list is rebuilt rather than
    /// patched.
    /// </summary>
    private void OnInventoryUpdated(PlayerInventoryUpdatedEvent evt) {
        Refresh();
    }

    public override void Refresh() {
        // Events received while the tab is hidden are dropped; OnEnable rebuilds the list when the
        // tab is shown again.
        if (!gameObject.activeInHierarchy) {
            return;
        }
        ClearList();

        // sort by total
        _listView.SortFunc = list => list.OrderBy(item => item.Total);

        GuildEvent guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
        if (guildEvent == null) {
            DebugLog.LogWarning("Current event null!");
            return;
        }

        RegionData regionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(guildEvent.RegionID);

        // add all ranking events to list
        foreach (RegionQuestData questData in regionData.Quests) {
            // need to require level to make sure the # levels can match what this 'event' is tuned for
            if (!(questData is RegionLevelQuestData)) {
                // A quest of any other type stops the whole refresh: rows already added stay, no
                // user-quest rows follow, and base.Refresh is not reached.
                DebugLog.LogError(
                        "Event rewards only support level quest data, but found different type: " +
                        regionData.DataId +
                        " " +
                        questData.QuestId);
                return;
            }

            // Quests without a reward get no row.
            if (!questData.HasReward) {
                DebugLog.LogError("Region quest defined in event has no reward: " + questData.QuestId);
                continue;
            }

            RegionLevelQuestData levelQuestData = questData as RegionLevelQuestData;
            int completedLevelCount = 0;
            // Progress counts completed levels among the quest's markers. The total is every
            // listed marker id, including any skipped as missing or not a level marker: 4 ids, one
            // of them missing and 2 completed, show 2/4.
            foreach (int markerId in levelQuestData.LevelMarkerIds) {
                RegionMarkerData markerData;
                if (!regionData.MarkerDataById.TryGetValue(markerId, out markerData) || !(markerData is LevelMarkerData)) {
                    DebugLog.LogError("Could not fine marker in event region: " + regionData.DataId + " " + markerId);
                    continue;
                }

                if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevel((markerData as LevelMarkerData).LevelId)) {
                    completedLevelCount++;
                }
            }

            Sprite questRewardIconSprite = null;
            bool completed = SingletonGameObject<PlayerPersistenceManager>.Instance.HasCompletedQuest(questData.QuestId);
            bool claimed = SingletonGameObject<PlayerPersistenceManager>.Instance.HasClaimedQuest(questData.QuestId);

            // Unlike the user quests below, a missing reward bundle still yields a row, just with
            // no icon.
            if (GameStoreData.Instance.ItemExists(levelQuestData.RewardBundleId)) {
                Dictionary<string, int> questRewards = GameStoreUtils.GetRewardMapForVirtualItem(levelQuestData.RewardBundleId);

                questRewardIconSprite = GuildMemberPanelWidget.GetDisplayIconFromRewardMap(questRewards);
            } else {
                DebugLog.LogError("Could not find reward bundle with id: " + levelQuestData.RewardBundleId);
            }

            AddEntryToList(questData.QuestId, questData.LocalizedDescriptionKey, completedLevelCount, levelQuestData.LevelMarkerIds.Count, questRewardIconSprite, completed, claimed);
        }
        // The event's own quests; a local event has none of the guild's, so UserQuests is checked.
        if (guildEvent.UserQuests == null) {
            // Without user quests the method ends here, after the region rows, and base.Refresh is
            // skipped.
            return;
        }

        // add all event quests to list
        foreach (GuildEvent.EventQuest userQuest in guildEvent.UserQuests) {
            // A quest with no requirements would have a total of 0, so it is skipped.
            if (userQuest.Requirements.Inventory.Count == 0) {
                DebugLog.LogError("User quest does not define proper requirements: " + userQuest.Id);
                continue;
            }

            Sprite questRewardIconSprite = null;

            string bundleId = GameStoreUtils.GetBundleIdForQuestReward(userQuest.Id);
            if (GameStoreData.Instance.ItemExists(bundleId)) {
                Dictionary<string, int> questRewards = GameStoreUtils.GetRewardMapForVirtualItem(bundleId);
                // check for unlimited lives
                long unlimitedLives = GameStoreUtils.GetUnlimitedLivesGrantedInMillis(bundleId);
                // As on the guild tab, timed unlimited lives are marked with a count of 1 so that
                // icon selection sees them.
                if (unlimitedLives > 0) {
                    questRewards[Constants.UnlimitedLivesItemId] = 1;
                }

                questRewardIconSprite = GuildMemberPanelWidget.GetDisplayIconFromRewardMap(questRewards);
            } else {
                DebugLog.LogError("Could not find reward bundle with id: " + bundleId);
                continue;
            }

            // Progress is the sum of the player's balances of each required item, each counted up
            // to its required amount, and the total is the sum of the required amounts. For
            // example, balances of 3 and 9 against 5 and 5 show 8/10.
            int total = 0;
            int currentTotal = 0;
            foreach (KeyValuePair<string, int> requirement in userQuest.Requirements.Inventory) {
                total += requirement.Value;

                int currentAmount = GameStoreData.Instance.GetItemBalance(requirement.Key);
                currentTotal += Mathf.Min(currentAmount, requirement.Value);
            }

            // Event quest flags are looked up by event id and quest id together, whereas region
            // quests use the quest id alone.
            bool completed = SingletonGameObject<PlayerPersistenceManager>.Instance.HasCompletedEventQuest(guildEvent.ID, userQuest.Id);
            bool claimed = SingletonGameObject<PlayerPersistenceManager>.Instance.HasClaimedEventQuest(guildEvent.ID, userQuest.Id);

            AddEntryToList(userQuest.Id, userQuest.Description, currentTotal, total, questRewardIconSprite, completed, claimed);
        }

        base.Refresh();
    }

    /// <summary>
    /// Claimed takes precedence: completed and unclaimed is Claimable, claimed is Checkmark
    /// whatever the completed flag says, and everything else is Incomplete. The description is
    /// localized here, so callers pass keys.
    /// </summary>
    private void AddEntryToList(string questId, string localizedDescriptionKey, int currentAmount, int totalAmount, Sprite rewardSprite, bool completed, bool claimed) {
        GuildRewardItemDescription item = new GuildRewardItemDescription() {
                Description = ScriptLocalization.Get(localizedDescriptionKey),
                Icon = rewardSprite,
                Progress = currentAmount,
                Total = totalAmount,
                QuestID = questId
        };

        // process the state
        if (completed && !claimed) {
            item.State = GuildRewardItemDescription.RewardState.Claimable;
        }
        else if (claimed) {
            item.State = GuildRewardItemDescription.RewardState.Checkmark;
        }
        else {
            item.State = GuildRewardItemDescription.RewardState.Incomplete;
        }

        _listView.Add(item);
    }

    private void ClearList() {
        if (_listView.DataSource.Count > 0) {
            _listView.Clear();
        }
    }

    /// <summary>
    /// Returns the button transform of the reward row for tutorial highlighting.
    /// </summary>
    public Transform GetClaimButtonTransform(string questID) {
        // Only rows already built for the current list can match, and GetComponentsInChildren
        // without includeInactive skips inactive rows. The first row with the id wins, and null
        // comes back when none matches, for example for a quest that Refresh filtered out.
        GuildRewardItemComponent[] components = _listView.Container.GetComponentsInChildren<GuildRewardItemComponent>();
        foreach (GuildRewardItemComponent component in components) {
            if (component.QuestID == questID) {
                return component.GetClaimButtonTransform();
            }
        }

        return null;
    }
}
