/*
 * Lists the current guild event's guild-wide quests as reward rows, each showing the guild's
 * shared total against that quest's required amount. Refresh empties the list and asks the guild
 * manager for fresh guild inventory. Rows are only built when the resulting
 * GuildInventoryUpdatedEvent arrives, so the list stays empty between the request and the answer.
 * Start registers that listener and does the first refresh, each later enable refreshes again, and
 * OnDestroy unsubscribes before clearing.
 */
#region

using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;

#endregion

/// <summary>
/// Tab for guild specific events, rewards that are for the entire guild.
/// </summary>
public class GuildEventGuildRewardTab : InteractableUIElement {
    #pragma warning disable

    /// <summary>
    /// The listview component
    /// </summary>
    [SerializeField] private GuildEventRewardListView _listView;

    private void Start() {
        Init();
        Events.Instance.AddListener<GuildInventoryUpdatedEvent>(OnGuildInventoryUpdated);
        Refresh();
    }

    /// <summary>
    /// Unity calls OnEnable before Start on first activation; that call returns here, and Start
    /// does the first refresh itself.
    /// </summary>
    public void OnEnable() {
        if (!HasInitialized) {
            return;
        }

        Refresh();
    }

    public override void OnDestroy() {
        Events.Instance.RemoveListener<GuildInventoryUpdatedEvent>(OnGuildInventoryUpdated);
        ClearList();
        base.OnDestroy();
    }

    public override void Refresh() {
        // request the latest status from the server
        SingletonGameObject<GameManager>.Instance.GuildManager.RefreshGuildInventory();
        ClearList();
        base.Refresh();
    }

    private void OnGuildInventoryUpdated(GuildInventoryUpdatedEvent message) {
        // Each answer replaces the rows, however many refreshes asked for it.
        ClearList();

        // sort by total
        _listView.SortFunc = list => list.OrderBy(item => item.Total);

        GuildEvent guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
        if (guildEvent == null) {
            DebugLog.LogWarning("Current event null!");
            return;
        }

        if (guildEvent.GuildQuests == null) {
            return;
        }

        // add all ranking events to list
        foreach (GuildEvent.EventQuest guildQuest in guildEvent.GuildQuests) {
            Sprite questRewardIconSprite = null;

            string bundleId = GameStoreUtils.GetBundleIdForQuestReward(guildQuest.Id);
            if (GameStoreData.Instance.ItemExists(bundleId)) {
                Dictionary<string, int> questRewards = GameStoreUtils.GetRewardMapForVirtualItem(bundleId);
                // check for unlimited lives
                long unlimitedLives = GameStoreUtils.GetUnlimitedLivesGrantedInMillis(bundleId);
                // A bundle that grants timed unlimited lives gets an entry with count 1 under the
                // unlimited-lives id, so the icon chosen from the reward map can reflect it.
                if (unlimitedLives > 0) {
                    questRewards[Constants.UnlimitedLivesItemId] = 1;
                }

                questRewardIconSprite = GuildMemberPanelWidget.GetDisplayIconFromRewardMap(questRewards);
            } else {
                DebugLog.LogError("Could not find reward bundle with id: " + bundleId);
                // A quest with no matching reward bundle gets no row at all.
                continue;
            }

            int total = 0;
            foreach (KeyValuePair<string, int> requirement in guildQuest.Requirements.Inventory) {
                total += requirement.Value;
            }

            // Every row takes the same guild total from the message, and a row turns to a
            // checkmark once that total reaches the quest's summed requirements: with requirements
            // of 200 and 300, a guild total of 450 shows 450/500 as Incomplete, and 500 shows a
            // checkmark.
            int currentTotal = message.CurrentEventGuildTotal;

            GuildRewardItemDescription item = new GuildRewardItemDescription() {
                    Description = ScriptLocalization.Get(guildQuest.Description),
                    Icon = questRewardIconSprite,
                    Progress = currentTotal,
                    Total = total,
                    QuestID = guildQuest.Id,
                    State = currentTotal >= total ? GuildRewardItemDescription.RewardState.Checkmark : GuildRewardItemDescription.RewardState.Incomplete
            };

            _listView.Add(item);
        }
    }

    private void ClearList() {
        if (_listView.DataSource.Count > 0) {
            _listView.Clear();
        }
    }
}
