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
            if (!AssertAuthenticated())
            {
                return;
            }

            string host = GAME_SERVER_BASE_URL + PLAYER_PROGRESS_URI + "/" + Uri.EscapeDataString(facebookUserId ?? string.Empty);
            ExecuteHTTPGet(host, resultCallback);
        }

        /* Links the player's identity to their Facebook user, name and friends.
         */
        public void SendFacebookData(string playerName, string facebookId, List<string> friendIds, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string host = GAME_SERVER_BASE_URL + PLAYER_FACEBOOK_URI;
            var dataStruct = new { playerName = playerName, facebookId = facebookId, friendIds = friendIds ?? new List<string>() };
            string jsonData = JsonConvert.SerializeObject(dataStruct);
            ExecuteHTTPPost(host, resultCallback, null, jsonData);
        }

        /* {inventory:{ITEM:n}}.
         */
        public void FetchInventory(Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPGet(GAME_SERVER_BASE_URL + PLAYER_INVENTORY_URI, resultCallback);
        }

        /* Spends the bundle's cost and gives its rewards when the player holds the cost:
         * {inventory:{ITEM:n}}; 409 when not.
         */
        public void ApplyBundle(string bundleId, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string jsonData = JsonConvert.SerializeObject(new { bundleId = bundleId });
            ExecuteHTTPPost(GAME_SERVER_BASE_URL + PLAYER_BUNDLE_URI, resultCallback, null, jsonData);
        }

        /* A won level and its score: the first win at a difficulty gives its level reward, and the
         * server keeps the level's best score. {inventory:{ITEM:n}}.
         */
        public void ReportLevelCompleted(int levelId, int difficulty, int score, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string jsonData = JsonConvert.SerializeObject(new { levelId = levelId, difficulty = difficulty, score = score });
            ExecuteHTTPPost(GAME_SERVER_BASE_URL + PLAYER_LEVEL_URI, resultCallback, null, jsonData);
        }

        /* Gives the quest's reward once: {inventory:{ITEM:n}}; 409 when it was claimed before.
         */
        public void ClaimQuest(string questId, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPPost(GAME_SERVER_BASE_URL + PLAYER_QUEST_URI, resultCallback, null, JsonConvert.SerializeObject(new { questId = questId }));
        }

        /* A paid app-store purchase of a gold pack: the server gives its gold once per receipt.
         * {inventory:{ITEM:n}}.
         */
        public void ConfirmPurchase(string productId, string receipt, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string jsonData = JsonConvert.SerializeObject(new { productId = productId, receipt = receipt });
            ExecuteHTTPPost(GAME_SERVER_BASE_URL + PLAYER_PURCHASE_URI, resultCallback, null, jsonData);
        }

        /* The friends who play, as the social graph: [{facebookData:{facebookId}, highestLevel:"12",
         * guildMembership:{guildId}}].
         */
        public void FetchFriends(Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPGet(GAME_SERVER_BASE_URL + PLAYER_FRIENDS_URI, resultCallback);
        }

        /* The friends' best scores of the level, best first: [{playerName, facebookId, score, ordinal}].
         */
        public void FetchLeaderboard(int levelId, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPGet(GAME_SERVER_BASE_URL + LEADERBOARD_URI + "/" + levelId, resultCallback);
        }

        /* The player's inbox: [{id, messageType, requestType, senderFacebookId, senderName, message,
         * payload:{reward:{ITEM:n}}}].
         */
        public void FetchMail(Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPGet(GAME_SERVER_BASE_URL + MAIL_URI, resultCallback);
        }

        /* A request (Send, Ask or GuildInvite) with its message to each of the friends, into their inboxes.
         */
        public void SendMail(string requestType, string message, List<string> facebookIds, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            string jsonData = JsonConvert.SerializeObject(new { requestType = requestType, message = message, facebookIds = facebookIds });
            ExecuteHTTPPost(GAME_SERVER_BASE_URL + MAIL_URI, resultCallback, null, jsonData);
        }

        /* Accepts the mail: a club invite joins the club, a reward's items are given. {inventory:{ITEM:n}}.
         */
        public void AcceptMail(List<string> mailIds, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPPost(GAME_SERVER_BASE_URL + MAIL_ACCEPT_URI, resultCallback, null, JsonConvert.SerializeObject(new { mailIds = mailIds }));
        }

        public void DeclineMail(List<string> mailIds, Action<TransactionResult> resultCallback)
        {
            if (!AssertAuthenticated())
            {
                return;
            }

            ExecuteHTTPPost(GAME_SERVER_BASE_URL + MAIL_DECLINE_URI, resultCallback, null, JsonConvert.SerializeObject(new { mailIds = mailIds }));
        }
    }
}
