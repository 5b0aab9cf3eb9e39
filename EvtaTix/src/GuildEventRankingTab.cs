#region

using UnityEngine;
using EvtaTix.Store;
using EvtaTix.TransactionServer;

#endregion

/// <summary>
/// Tab for guild specific events, shows the guilds and their scores that are involved in the current event
/// </summary>
public class GuildEventRankingTab : InteractableUIElement {
    #pragma warning disable

    /// <summary>
    /// The listview component
    /// </summary>
    [SerializeField] private GuildEventRankListView _listView;

    private Sprite _eventTokenSprite;

    /// <summary>
    /// Refresh runs before Init, so HasInitialized is still false for the first OnEnable and that
    /// enable does not refresh twice.
    /// </summary>
    public void Start() {
        Refresh();
        Init();
    }

    public override void Refresh() {
        ClearList();
        // The listener is added on every Refresh, and OnGuildRankEvent removes it after one
        // message, so each fetch fills the list once.
        Events.Instance.AddListener<GuildRankEvent>(OnGuildRankEvent);

        // set the sprite for the event token
        GuildEvent guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
        // With no current event, nothing is fetched and the list stays empty. The listener stays
        // attached until OnDisable or OnDestroy.
        if (guildEvent != null) {
            string eventTokenId = SingletonGameObject<GameManager>.Instance.RegionDataManager
                    .GetDataById(guildEvent.RegionID).EventTokenId;
            // The token sprite is read when each row is built, so it must be set before the
            // leaderboard response arrives.
            _eventTokenSprite = SingletonGameObject<ContentManager>.Instance.GetSprite(eventTokenId);
            // fetch this event's guild rank list
            SingletonGameObject<GameManager>.Instance.GuildManager.FetchGuildEventLeaderboard(guildEvent.ID);
        }

        base.Refresh();
    }

    public void OnEnable() {
        // ignore if this is the start-up enabling, this will be triggered on game launch
        if (!HasInitialized) {
            return;
        }
        Refresh();
    }

    private void OnGuildRankEvent(GuildRankEvent msg) {
        Events.Instance.RemoveListener<GuildRankEvent>(OnGuildRankEvent);

        // add all ranking events to list
        foreach (GuildRankData guildEventRank in SingletonGameObject<GameManager>.Instance.GuildManager.GuildRanks) {
            GuildRankItemDescription item = new GuildRankItemDescription() {
                    GuildID = guildEventRank.GuildID,
                    Rank = guildEventRank.Ordinal,
                    Score = guildEventRank.Score.ToString(),
                    Name = guildEventRank.GuildName,
                    Size = string.Format("{0}/{1}", guildEventRank.GuildSize, GuildManager.MAX_GUILD_SIZE),
                    Icon = SingletonGameObject<ContentManager>.Instance.GetSprite(guildEventRank.GuildIcon),
                    ScoreIcon = _eventTokenSprite
            };

            _listView.Add(item);
        }
    }

    /// <summary>
    /// This drops a pending leaderboard response while hidden. Re-enabling calls Refresh, which
    /// fetches again.
    /// </summary>
    public void OnDisable() {
        Events.Instance.RemoveListener<GuildRankEvent>(OnGuildRankEvent);
    }

    private void ClearList() {
        if (_listView.DataSource.Count > 0) {
            _listView.Clear();
        }
    }

    public override void OnDestroy() {
        ClearList();
        Events.Instance.RemoveListener<GuildRankEvent>(OnGuildRankEvent);
        base.OnDestroy();
    }
}
