using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// Player calls: the progress kept for a Facebook user, the player's Facebook data, the
    /// player's inventory and the bundles the server applies to it, the friends and their scores,
    /// and the inbox. Every
    /// method returns without calling back when the player is not authenticated.
    /// </summary>
    public class PlayerTransactionManager : TransactionManager<PlayerTransactionManager>
    {
        private static readonly string PLAYER_PROGRESS_URI = "player/progress";
        private static readonly string PLAYER_FACEBOOK_URI = "player/facebook";
        private static readonly string PLAYER_INVENTORY_URI = "player/inventory";
        private static readonly string PLAYER_BUNDLE_URI = "player/bundle";
        private static readonly string PLAYER_LEVEL_URI = "player/level";
        private static readonly string PLAYER_QUEST_URI = "player/quest";
        private static readonly string PLAYER_PURCHASE_URI = "player/purchase";
        private static readonly string PLAYER_FRIENDS_URI = "player/friends";
        private static readonly string LEADERBOARD_URI = "leaderboard";
        private static readonly string MAIL_URI = "mail";
        private static readonly string MAIL_ACCEPT_URI = "mail/accept";
        private static readonly string MAIL_DECLINE_URI = "mail/decline";

        /* Progress saved on the server by the player last linked to this Facebook user:
         * 204 when there is none, else {inventory:{ITEM:n}, highestLevel:"12"}.
         */
        public void FetchPlayerProgress(string facebookUserId, Action<TransactionResult> resultCallback)
        {
            Get(PLAYER_PROGRESS_URI + "/" + Uri.EscapeDataString(facebookUserId ?? string.Empty), resultCallback);
        }

        /* Links the player's identity to their Facebook user, name and friends.
         */
        public void SendFacebookData(string playerName, string facebookId, List<string> friendIds, Action<TransactionResult> resultCallback)
        {
            Post(PLAYER_FACEBOOK_URI, new { playerName = playerName, facebookId = facebookId, friendIds = friendIds ?? new List<string>() }, resultCallback);
        }

        /* {inventory:{ITEM:n}}.
         */
        public void FetchInventory(Action<TransactionResult> resultCallback)
        {
            Get(PLAYER_INVENTORY_URI, resultCallback);
        }

        /* Spends the bundle's cost and gives its rewards when the player holds the cost:
         * {inventory:{ITEM:n}}; 409 when not.
         */
        public void ApplyBundle(string bundleId, Action<TransactionResult> resultCallback)
        {
            Post(PLAYER_BUNDLE_URI, new { bundleId = bundleId }, resultCallback);
        }

        /* A won level and its score: the first win at a difficulty gives its level reward, and the
         * server keeps the level's best score. {inventory:{ITEM:n}}.
         */
        public void ReportLevelCompleted(int levelId, int difficulty, int score, Action<TransactionResult> resultCallback)
        {
            Post(PLAYER_LEVEL_URI, new { levelId = levelId, difficulty = difficulty, score = score }, resultCallback);
        }

        /* Gives the quest's reward once: {inventory:{ITEM:n}}; 409 when it was claimed before.
         */
        public void ClaimQuest(string questId, Action<TransactionResult> resultCallback)
        {
            Post(PLAYER_QUEST_URI, new { questId = questId }, resultCallback);
        }

        /* A paid app-store purchase of a gold pack: the server gives its gold once per receipt that
         * the app store's receipt check pays.
         * {inventory:{ITEM:n}}.
         */
        public void ConfirmPurchase(string productId, string receipt, Action<TransactionResult> resultCallback)
        {
            Post(PLAYER_PURCHASE_URI, new { productId = productId, receipt = receipt }, resultCallback);
        }

        /* The friends who play, as the social graph: [{facebookData:{facebookId}, highestLevel:"12",
         * guildMembership:{guildId}}].
         */
        public void FetchFriends(Action<TransactionResult> resultCallback)
        {
            Get(PLAYER_FRIENDS_URI, resultCallback);
        }

        /* The friends' best scores of the level, best first: [{playerName, facebookId, score, ordinal}].
         */
        public void FetchLeaderboard(int levelId, Action<TransactionResult> resultCallback)
        {
            Get(LEADERBOARD_URI + "/" + levelId, resultCallback);
        }

        /* The player's inbox: [{id, messageType, requestType, senderFacebookId, senderName, message,
         * payload:{reward:{ITEM:n}}}].
         */
        public void FetchMail(Action<TransactionResult> resultCallback)
        {
            Get(MAIL_URI, resultCallback);
        }

        /* A request (Send, Ask or GuildInvite) with its message to each of the friends, into their inboxes.
         */
        public void SendMail(string requestType, string message, List<string> facebookIds, Action<TransactionResult> resultCallback)
        {
            Post(MAIL_URI, new { requestType = requestType, message = message, facebookIds = facebookIds }, resultCallback);
        }

        /* Accepts the mail: a club invite joins the club, a reward's items are given. {inventory:{ITEM:n}}.
         */
        public void AcceptMail(List<string> mailIds, Action<TransactionResult> resultCallback)
        {
            Post(MAIL_ACCEPT_URI, new { mailIds = mailIds }, resultCallback);
        }

        public void DeclineMail(List<string> mailIds, Action<TransactionResult> resultCallback)
        {
            Post(MAIL_DECLINE_URI, new { mailIds = mailIds }, resultCallback);
        }

        private void Get(string uri, Action<TransactionResult> resultCallback)
        {
            if (AssertAuthenticated())
            {
                ExecuteHTTPGet(GAME_SERVER_BASE_URL + uri, resultCallback);
            }
        }

        private void Post(string uri, object data, Action<TransactionResult> resultCallback)
        {
            if (AssertAuthenticated())
            {
                ExecuteHTTPPost(GAME_SERVER_BASE_URL + uri, resultCallback, null, JsonConvert.SerializeObject(data));
            }
        }
    }
}
