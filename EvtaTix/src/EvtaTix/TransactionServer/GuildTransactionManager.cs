/*
 * Sends guild requests to the game server over HTTP. Each public method checks authentication,
 * builds a URL from GAME_SERVER_BASE_URL plus one of the path constants, sometimes followed by IDs
 * or query parameters, and may serialize a JSON body with Newtonsoft. It then hands the request to
 * one of the inherited ExecuteHTTPGet, ExecuteHTTPPost, ExecuteHTTPPut or ExecuteHTTPDelete
 * helpers. The methods keep no state between calls, and the response is passed on unread through
 * the resultCallback given to each call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvtaTix.Constants;

namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// Derives from TransactionManager with itself as the type argument; GAME_SERVER_BASE_URL,
    /// AssertAuthenticated and the four ExecuteHTTP methods all come from that base.
    /// </summary>
    public class GuildTransactionManager : TransactionManager<GuildTransactionManager>
    {
        /// <summary>
        /// Relative paths joined straight onto GAME_SERVER_BASE_URL; the concatenations below
        /// insert no separator before them, so the base value supplies any slash between host part
        /// and path.
        /// </summary>
        private static readonly string GUILD_SEARCH_URI   = "guild/search";
        private static readonly string GUILD_URI          = "guild";
        /// <summary>
        /// Both this path and GUILD_URI are used with DELETE; only the path tells the two delete
        /// calls apart.
        /// </summary>
        private static readonly string GUILD_SAFE_DELETE_URI = "guild/safeDelete";
        private static readonly string GUILD_MEMBER_URI   = "guildMember";
        private static readonly string GUILD_MEMBER_CHANGE_ROLE_URI = "guildMember/changeRole";
        private static readonly string GUILD_MEMBER_PROMOTE_LEADER_URI = "guildMember/promoteLeader";
        private static readonly string GUILD_MEMBER_SUGGEST_GUILD_URI = "guildMember/suggestGuild";
        private static readonly string GUILD_MEMBER_AUTO_PROMOTE_LEADER_URI = "guildMember/autoPromoteLeader";
        private static readonly string GUILD_MESSAGE_URI  = "guildMessage";
        private static readonly string GUILD_DIRECT_MESSAGE_URI  = "guildDirectMessage";
        private static readonly string GUILD_DIRECT_MESSAGE_MARK_READ_URI  = "guildDirectMessage/markRead";
        private static readonly string GUILD_DIRECT_MESSAGE_UNREAD_COUNT_URI = "guildDirectMessage/unreadCount";
        private static readonly string GUILD_EVENT_URI    = "guildEvent";
        private static readonly string GUILD_EVENT_LEVEL_URI = "guildEvent/level";
        private static readonly string GUILD_EVENT_INVENTORY_URI = "guildEvent/inventory";
        private static readonly string GUILD_EVENT_QUESTS_URI = "guildEvent/quests";
        private static readonly string GUILD_EVENT_COMPLETE_QUEST_URI = "guildEvent/completeQuest";
        private static readonly string GUILD_EVENT_CLAIM_QUEST_URI = "guildEvent/claimQuest";
        /// <summary>
        /// The consume, lives and refill paths sit under guild/ rather than guildEvent/, unlike the
        /// other event paths, although the methods using them are grouped with the guild event
        /// calls.
        /// </summary>
        private static readonly string GUILD_EVENT_CONSUME_LIFE_URI = "guild/life";
        private static readonly string GUILD_EVENT_LEADERBOARD_URI = "guildEvent/leaderboard";
        private static readonly string GUILD_EVENT_LEADERBOARD_RANK_URI = "guildEvent/leaderboard/rank";
        private static readonly string GUILD_EVENT_LIVES_URI = "guild/lives";
        private static readonly string GUILD_EVENT_REFILL_LIVES_URI = "guild/refillLives";

        /// <summary>
        /// Query parameter names, each used as the key in a key=value pair appended after ? or
        /// &amp;.
        /// </summary>
        private static readonly string GUILD_MESSAGE_TIMEOFFSET_PARAM_NAME = "timeOffsetMillis";

        private static readonly string GUILD_MESSAGE_PAGESIZE_PARAM_NAME = "pageSize";

        private static readonly string GUILD_LANGUAGE_PARAM_NAME = "languageCode";

        private static readonly string GUILD_SEARCH_PARAM_NAME = "query";

        /// <summary>
        /// Sent as the pageSize value on every FetchGuildMessages request, giving e.g.
        /// guildMessage?pageSize=10.
        /// </summary>
        public static readonly int GUILD_MESSAGE_PAGE_SIZE = 10;

        /* Get the guild the player is a part of, contingent upon the player being a member.
         * If the player is not a member of any guild, an error is returned.
         */
        [Obsolete("GetGuild is deprecated, please use GetPlayerGuild instead.")]
        public void GetGuild(System.Action<TransactionResult> resultCallback)
        {
            // Every method in this class starts with this guard: when it fails, the method returns
            // before building a URL, sends nothing, and does not call resultCallback itself.
            if (!AssertAuthenticated())
            {
                return;
            }

            // Plain GET with no headers or body; GetPlayerGuild sends the same kind of request to
            // the guildMember path instead.
            string url = GAME_SERVER_BASE_URL + GUILD_URI;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Create a guild with an initial leader (the authenticated player)
         */
        public void CreateGuild(string guildName, string description, string icon, string languageCode, bool isOpen,
                                System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // The Content-Type header accompanies every call below that sends a JSON body; calls
            // without a body pass no headers at all.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_URI;
            // Anonymous-type property names become the JSON keys exactly as written, e.g.
            // {"name":"Wolves","description":"...","isOpen":true,"icon":"...","languageCode":"en"};
            // with Newtonsoft's default settings a null string is written as JSON null.
            var dataStruct = new { name = guildName, description = description, isOpen = isOpen, icon = icon,
                                   languageCode = languageCode };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            // POST to the bare guild path creates; EditGuild, GetGuild and DeleteGuild reuse that
            // same path with PUT, GET and DELETE.
            ExecuteHTTPPost(url, resultCallback, headers, jsonData);
        }

        /* Edit the guild. Only a leader is authorized to do this.
         */
        public void EditGuild(string description, string icon, string languageCode, bool isOpen, string motd,
                              System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_URI;
            // The body carries no name field, so this call cannot rename a guild; it is the only
            // guild-level call that sends motd.
            var dataStruct = new { description = description, icon = icon, isOpen = isOpen,
                                   languageCode = languageCode, motd = motd };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            ExecuteHTTPPut(url, resultCallback, headers, jsonData);
        }

        /* Searching for a guild based in a searchstring.
         */
        public void SearchGuild(string searchString, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // The search text is escaped so characters such as spaces, & or = stay inside the
            // query value instead of splitting the query string.
            string url = GAME_SERVER_BASE_URL + GUILD_SEARCH_URI + "?" + GUILD_SEARCH_PARAM_NAME + "=" + WWW.EscapeURL(searchString);
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Get a specific guild by ID.
         */
        public void FetchGuild(string guildID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // guildID becomes a path segment without escaping; a null guildID concatenates as an
            // empty string, giving a URL ending in guild/.
            string url = GAME_SERVER_BASE_URL + GUILD_URI + "/" + guildID;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Delete the guild the player is a part of, contingent upon the player being a leader. This does not care
         * about guild size and deletes unconditionally.
         */
        public void DeleteGuild(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_URI;
            // No size check happens on the client; this request differs from SafeDeleteGuild only
            // in its path.
            ExecuteHTTPDelete(url, resultCallback);
        }

        /* Delete the guild the player is a part of, contingent upon the player being a leader. This does check
         * that the guild is small enough.
         */
        public void SafeDeleteGuild(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Same DELETE verb as DeleteGuild, so any guild size rule is applied on the server
            // side of this path, not here.
            string url = GAME_SERVER_BASE_URL + GUILD_SAFE_DELETE_URI;
            ExecuteHTTPDelete(url, resultCallback);
        }

        /* Get the view of the player's guild, contingent upon the player being a member.
         * If the player is not a member of any guild, an error is returned.
         */
        public void GetPlayerGuild(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // GET on guildMember with no ID; FetchGuildMembers, JoinGuild and DeleteGuildMember
            // reuse this path with an extra ID segment.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Get a guild suggestion based on a language preference.
         */
        public void FetchSuggestedGuild(string languageCode, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Builds e.g. guildMember/suggestGuild?languageCode=en, with the code appended as
            // given.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_SUGGEST_GUILD_URI + "?" +
                          GUILD_LANGUAGE_PARAM_NAME + "=" + languageCode;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Change another player's guild role. Only a leader can do this.
         */
        public void ChangeGuildMemberRole(string memberID, string role, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_CHANGE_ROLE_URI;
            // Serializes to {"id":"<memberID>","role":"<role>"}; the target member travels in the
            // body here, whereas PromoteGuildLeader puts it in the path.
            var dataStruct = new { id = memberID, role = role };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            ExecuteHTTPPut(url, resultCallback, headers, jsonData);
        }

        /* Promote a guild member to leader.
         */
        public void PromoteGuildLeader(string memberID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // memberID is the last path segment, and the PUT carries no headers or body.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_PROMOTE_LEADER_URI + "/" + memberID;
            ExecuteHTTPPut(url, resultCallback);
        }

        /* Automatically promote the guild leader (you) if the current leader has been inactive
         */
        public void AutoPromoteGuildLeader(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated()) {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_AUTO_PROMOTE_LEADER_URI;
            // No member ID is sent; the request names no target, only the caller's authenticated
            // session.
            ExecuteHTTPPut(url, resultCallback);
        }

        /* Get a list of a guild's members.
         */
        public void FetchGuildMembers(string guildID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Same URL as JoinGuild; GET lists members while POST joins, so the verb alone picks
            // the action.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI + "/" + guildID;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Join a guild with a given guildID
         */
        public void JoinGuild(string guildID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI + "/" + guildID;
            // POST with no headers or body; the guild to join is identified only by the path
            // segment.
            ExecuteHTTPPost(url, resultCallback);
        }

        /* Fetch the information for a member of a guild.
         */
        public void FetchGuildMember(string guildID, string memberID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Two path segments in guild-then-member order, e.g. guildMember/g1/u7; swapping the
            // arguments yields a different URL.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI + "/" + guildID + "/" + memberID;
            ExecuteHTTPGet(url, resultCallback);
        }

        /* Leave guild (you must be a member to do this). We call this "delete guild member" instead of
         * "leave guild" just because URIs seem to be able to accept DELETE but not POST
         */
        public void DeleteGuildMember(string memberID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // DELETE on guildMember/{memberID}; FetchGuildMembers and JoinGuild put a guild ID in
            // that same position instead.
            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI + "/" + memberID;
            ExecuteHTTPDelete(url, resultCallback);
        }

        /* Edit guild member description. Any member can do this for themselves, but only a leader
         * can do this for others. Editing is  only allowed for self and people in your guild
         * This endpoint intentionally does not enable changing your user name. Changing your user
         * name is a potential security violation since a player may try to usurp the identity of another.
         */
        public void UpdateGuildMemberDescription(string description, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_MEMBER_URI;
            // Only description is sent, so no other member field can change through this call.
            var dataStruct = new { description = description };
            string jsonData= JsonConvert.SerializeObject(dataStruct);
            ExecuteHTTPPut(url, resultCallback, headers, jsonData);
        }

        #region Messages

        /* In message featured condition the body parameter is going to be a serialized json instead of a string.
         */
        public void PostGuildMessage(string message, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_MESSAGE_URI;
            // message is used as the request body unchanged, so the caller must pass a complete
            // JSON document; unlike PostGuildDirectMessage nothing is wrapped or escaped here.
            string jsonData = message;
            ExecuteHTTPPost(url, resultCallback, headers, jsonData);
        }

        /// <summary>
        /// Requests one page of guild messages, with offset selecting where the page starts in
        /// time.
        /// </summary>
        public void FetchGuildMessages(long offset, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_MESSAGE_URI + "?" +
                GUILD_MESSAGE_PAGESIZE_PARAM_NAME + "=" + GUILD_MESSAGE_PAGE_SIZE;
            // An offset of 0 omits the time parameter: offset 0 gives guildMessage?pageSize=10,
            // while offset 1500 gives guildMessage?pageSize=10&timeOffsetMillis=1500.
            if (offset != 0)
            {
                url += "&" + GUILD_MESSAGE_TIMEOFFSET_PARAM_NAME + "=" + offset;
            }

            ExecuteHTTPGet(url, resultCallback);
        }
        #endregion


        #region DMs

        /// <summary>
        /// GET on the bare direct-message path; FetchGuildDirectMessages adds the recipient as a
        /// path segment.
        /// </summary>
        public void FetchGuildDirectMessageSummaries(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_DIRECT_MESSAGE_URI;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchGuildDirectMessages(string recipientID, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // recipientID is the last path segment, e.g. guildDirectMessage/u7, and is not
            // escaped.
            string url = GAME_SERVER_BASE_URL + GUILD_DIRECT_MESSAGE_URI + "/" + recipientID;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void PostGuildDirectMessage(string recipientID, string message, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_DIRECT_MESSAGE_URI;
            // Here the text is serialized as a JSON string, so quotes in it are escaped, giving
            // {"recipientUserId":"u7","body":"hi"}.
            var dataStruct = new { recipientUserId = recipientID, body = message };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            ExecuteHTTPPost(url, resultCallback, headers, jsonData);
        }

        public void MarkReadGuildDirectMessages(List<string> messageIds, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            string url = GAME_SERVER_BASE_URL + GUILD_DIRECT_MESSAGE_MARK_READ_URI;
            // The IDs go out as a bare JSON array, e.g. ["m1","m2"], or [] for an empty list; a
            // null list throws NullReferenceException before any request is made.
            string jsonData = JsonConvert.SerializeObject(messageIds.ToArray());
            ExecuteHTTPPut(url, resultCallback, headers, jsonData);
        }

        public void FetchGuildDirectMessagesCount(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // GET with no parameters; the result covers the authenticated player's unread count.
            string url = GAME_SERVER_BASE_URL + GUILD_DIRECT_MESSAGE_UNREAD_COUNT_URI;
            ExecuteHTTPGet(url, resultCallback);
        }
        #endregion


        #region Guild Events

        public void FetchGuildEvent(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // GET with no event ID; the event-specific calls below take the ID as a path segment.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_URI;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchGuildEventLeaderboard(string eventId, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // eventId becomes the last segment, e.g. guildEvent/leaderboard/e1.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_LEADERBOARD_URI + "/" + eventId;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchGuildEventLeaderboardRank(string eventId, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Same event ID shape as the leaderboard call, but under the longer leaderboard/rank
            // path.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_LEADERBOARD_RANK_URI + "/" + eventId;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchGuildEventLives(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_LIVES_URI;
            // GET on guild/lives with no parameters.
            ExecuteHTTPGet(url, resultCallback);
        }

        public void ConsumeGuildEventLife(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_CONSUME_LIFE_URI;
            // PUT with no headers or body; each call is a separate request, so calling it twice
            // sends two requests.
            ExecuteHTTPPut(url, resultCallback);
        }

        public void RequestRefillGuildEventLife(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_REFILL_LIVES_URI;
            // PUT with no headers or body, on the guild/refillLives path.
            ExecuteHTTPPut(url, resultCallback);
        }

        public void ReportEventLevelFinished(string eventId, int levelId, int score, string replayLog, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");

            // levelId and score serialize as JSON numbers, e.g.
            // {"eventId":"e1","levelId":3,"score":1200,"replayLog":"..."}.
            var dataStruct = new { eventId = eventId, levelId = levelId, score = score, replayLog = replayLog };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_LEVEL_URI;

            ExecuteHTTPPost(url, resultCallback, headers, jsonData);
        }

        public void FetchGuildInventory(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_INVENTORY_URI;
            // GET on the inventory path; FetchGuildInventoryItem adds an item ID segment to the
            // same path.
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchGuildInventoryItem(string itemId, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // itemId is appended unescaped, e.g. guildEvent/inventory/gold.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_INVENTORY_URI + "/" + itemId;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void FetchCompletedGuildQuests(System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // GET on guildEvent/quests with no event or quest ID.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_QUESTS_URI;
            ExecuteHTTPGet(url, resultCallback);
        }

        public void ReportEventQuestComplete(string guildEventId, string questId, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Both IDs become path segments in event-then-quest order, e.g.
            // guildEvent/completeQuest/e1/q2; the POST carries no body.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_COMPLETE_QUEST_URI + "/" + guildEventId + "/" + questId;
            ExecuteHTTPPost(url, resultCallback);
        }

        public void ReportEventQuestClaim(string guildEventId, string questId, System.Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            // Same URL shape and verb as ReportEventQuestComplete; only the claimQuest path
            // differs.
            string url = GAME_SERVER_BASE_URL + GUILD_EVENT_CLAIM_QUEST_URI + "/" + guildEventId + "/" + questId;
            ExecuteHTTPPost(url, resultCallback);
        }

        #endregion

    }
}
