using System;
using EvtaTix.Constants;

namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// Fetches game-data files (region hashes, region files) from the data bucket. The bucket needs
    /// no identity, so these calls work before sign-in. A missing file answers 403, as the bucket
    /// does.
    /// </summary>
    public class GameDataTransactionManager : TransactionManager<GameDataTransactionManager>
    {
        public static readonly string GAME_DATA_BASE_URL =
            LOCAL_SERVER_URL != null ? LOCAL_SERVER_URL + "data/" : AppConfiguration.GAME_DATA_BUCKET_BASE_URL + AppConfiguration.GAME_DATA_FOLDER_BASE;

        /// <summary>
        /// fileName is a path inside the bucket without extension, e.g. "Regions/Region3".
        /// </summary>
        public void FetchRemoteFile(string fileName, string extension, Action<TransactionResult> resultCallback)
        {
            string url = GAME_DATA_BASE_URL + fileName + "." + extension;
            ExecuteHTTPGet(url, resultCallback);
        }
    }
}
