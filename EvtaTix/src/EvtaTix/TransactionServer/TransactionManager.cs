using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using EvtaTix.Constants;
using EvtaTix.Utilities;

namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// Base of the managers that talk to the game server. Each request runs in a coroutine, so its
    /// callback comes on a later frame of the player loop, never inside the Execute call. Every
    /// request carries the player's identity (X-Identity-Id), a request id (X-Transaction-Id) and
    /// Content-Type application/json.
    /// </summary>
    public abstract class TransactionManager<T> : SingletonGameObject<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Setting that points the game at a server on this machine, e.g. http://127.0.0.1:8085/.
        /// Without it the production addresses of AppConfiguration are used.
        /// </summary>
        public const string SERVER_URL_SETTING = "EVTATIX_SERVER_URL";

        private const string IDENTITY_HEADER = "X-Identity-Id";
        private const string TRANSACTION_ID_HEADER = "X-Transaction-Id";
        private const string CONTENT_TYPE_HEADER = "Content-Type";
        private const string JSON_CONTENT_TYPE = "application/json";

        /// <summary>
        /// The local server's root from the setting, ending with '/', or null when the setting is
        /// absent.
        /// </summary>
        protected static readonly string LOCAL_SERVER_URL = ReadLocalServerUrl();

        public static readonly string GAME_SERVER_BASE_URL =
            LOCAL_SERVER_URL != null ? LOCAL_SERVER_URL + "game/" : AppConfiguration.GAME_SERVER_BASE_URL;

        private static string ReadLocalServerUrl()
        {
            string setting = Environment.GetEnvironmentVariable(SERVER_URL_SETTING);
            return string.IsNullOrEmpty(setting) ? null : setting.TrimEnd('/') + "/";
        }

        /// <summary>
        /// False (with a warning) while the player has no identity. Callers then return without
        /// calling back.
        /// </summary>
        protected bool AssertAuthenticated()
        {
            AuthManager authManager = GetAuthManager();
            if (authManager == null || !authManager.Authenticated)
            {
                DebugLog.LogWarning(typeof(T).Name + ": request dropped, player not authenticated");
                return false;
            }

            return true;
        }

        protected void ExecuteHTTPGet(string url, Action<TransactionResult> resultCallback)
        {
            Execute("GET", url, resultCallback, null, null);
        }

        protected void ExecuteHTTPDelete(string url, Action<TransactionResult> resultCallback)
        {
            Execute("DELETE", url, resultCallback, null, null);
        }

        protected void ExecuteHTTPPost(string url, Action<TransactionResult> resultCallback, Dictionary<string, string> headers = null, string body = null)
        {
            Execute("POST", url, resultCallback, headers, body);
        }

        protected void ExecuteHTTPPut(string url, Action<TransactionResult> resultCallback, Dictionary<string, string> headers = null, string body = null)
        {
            Execute("PUT", url, resultCallback, headers, body);
        }

        private void Execute(string method, string url, Action<TransactionResult> resultCallback, Dictionary<string, string> headers, string body)
        {
            string transactionId = Guid.NewGuid().ToString("N");
            StartCoroutine(SendRequest(method, url, resultCallback, headers, body, transactionId));
        }

        private IEnumerator SendRequest(string method, string url, Action<TransactionResult> resultCallback, Dictionary<string, string> headers, string body, string transactionId)
        {
            UnityWebRequest request = CreateRequest(method, url, body);
            request.SetRequestHeader(CONTENT_TYPE_HEADER, JSON_CONTENT_TYPE);
            request.SetRequestHeader(TRANSACTION_ID_HEADER, transactionId);

            AuthManager authManager = GetAuthManager();
            if (authManager != null && authManager.Authenticated)
            {
                request.SetRequestHeader(IDENTITY_HEADER, authManager.IdentityId);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }

            yield return request.SendWebRequest();

            var result = new TransactionResult(transactionId, method, url, (int)request.responseCode,
                                               request.downloadHandler != null ? request.downloadHandler.text : null, request.error);
            request.Dispose();

            if (!result.Successful)
            {
                DebugLog.LogWarning("Transaction failed: " + result);
            }

            if (resultCallback != null)
            {
                resultCallback(result);
            }
        }

        private static UnityWebRequest CreateRequest(string method, string url, string body)
        {
            var request = new UnityWebRequest(url, method);
            request.downloadHandler = new DownloadHandlerBuffer();
            if (body != null)
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            }

            return request;
        }

        private static AuthManager GetAuthManager()
        {
            GameManager gameManager = SingletonGameObject<GameManager>.Instance;
            return gameManager != null ? gameManager.AuthManager : null;
        }
    }
}
