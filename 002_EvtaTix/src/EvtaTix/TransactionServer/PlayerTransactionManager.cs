using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// Player calls: the progress kept for a Facebook user, and the player's Facebook data. Every
    /// method returns without calling back when the player is not authenticated.
    /// </summary>
    public class PlayerTransactionManager : TransactionManager<PlayerTransactionManager>
    {
        private static readonly string PLAYER_PROGRESS_URI = "player/progress";
        private static readonly string PLAYER_FACEBOOK_URI = "player/facebook";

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
    }
}
