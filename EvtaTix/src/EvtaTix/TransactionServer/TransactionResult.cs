namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// The outcome of one request to the game server or the game-data bucket, handed to the
    /// caller's callback. Every 2xx status is a success, 204 ("nothing there") included.
    /// </summary>
    public class TransactionResult
    {
        private const int MAX_LOGGED_DATA_LENGTH = 300;

        public TransactionResult(string id, string method, string url, int statusCode, string data, string error)
        {
            ID = id;
            Method = method;
            Url = url;
            StatusCode = statusCode;
            Data = data ?? string.Empty;
            Error = error;
        }

        /// <summary>
        /// The request id the client made up and sent in the X-Transaction-Id header.
        /// </summary>
        public string ID { get; private set; }
        public string Method { get; private set; }
        public string Url { get; private set; }
        /// <summary>
        /// The HTTP status, or 0 when no answer came (connection refused, timeout).
        /// </summary>
        public int StatusCode { get; private set; }
        /// <summary>
        /// The raw response body: JSON, a bare number, or empty.
        /// </summary>
        public string Data { get; private set; }
        /// <summary>
        /// The transport's error text, null on success.
        /// </summary>
        public string Error { get; private set; }

        public bool Successful
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public override string ToString()
        {
            string data = Data.Length > MAX_LOGGED_DATA_LENGTH ? Data.Substring(0, MAX_LOGGED_DATA_LENGTH) + "..." : Data;
            return Method + " " + Url + " [" + ID + "] status " + StatusCode +
                   (string.IsNullOrEmpty(Error) ? string.Empty : " error: " + Error) +
                   (string.IsNullOrEmpty(data) ? string.Empty : " data: " + data);
        }
    }
}
