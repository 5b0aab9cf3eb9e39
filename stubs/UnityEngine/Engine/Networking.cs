// Stand-in for the Unity engine: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest (+ upload and download
// handlers), doing real HTTP with HttpClient. A request runs on the thread pool; the game sees the result once
// isDone (polled by a coroutine yield or by the caller) reports true.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	public class UploadHandler : IDisposable
	{
		internal byte[] _data;
		public byte[] data => _data;
		public string contentType { get; set; }
		public float progress { get; internal set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { _data = data ?? new byte[0]; }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] _data;
		internal volatile bool _isDone;
		public bool isDone => _isDone;
		public byte[] data => _data;
		public string text => _data == null ? null : DecodeText(_data);
		public string error { get; internal set; }
		public void Dispose() { }

		internal static string DecodeText(byte[] d)
		{
			if (d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF) return Encoding.UTF8.GetString(d, 3, d.Length - 3);
			return Encoding.UTF8.GetString(d);
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

		public UnityWebRequest webRequest { get; }

		public override bool isDone
		{
			get
			{
				if (webRequest.isDone) Complete();
				return base.isDone;
			}
		}

		public override float progress
		{
			get => webRequest.isDone ? 1f : webRequest.downloadProgress * 0.5f;
			protected internal set { }
		}
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbDELETE = "DELETE";

		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

		static readonly HttpClient _client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> _responseHeaders;
		Task _task;
		CancellationTokenSource _cts;
		volatile bool _done;
		volatile bool _aborted;
		long _responseCode;
		string _error;
		Result _result = Result.InProgress;

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(Uri uri) : this(uri?.ToString()) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get => new Uri(url); set => url = value?.ToString(); }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }                   // seconds; 0 = no timeout
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;

		public bool isDone => _done;
		public long responseCode => _done ? _responseCode : 0;
		public string error => _done ? _error : null;
		public Result result => _done ? _result : Result.InProgress;
		public bool isNetworkError => result == Result.ConnectionError;
		/// <summary>
		/// Reads -1 before sending, stays 0 for the whole run and jumps to 1 once done, so the
		/// async operation's progress is likewise 0 until completion; Unity reports the fraction of
		/// the body received.
		/// </summary>
		public float downloadProgress => _done ? 1f : _task == null ? -1f : 0f;

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			if (_task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
			_requestHeaders[name] = value ?? "";
		}

		public string GetRequestHeader(string name) => _requestHeaders.TryGetValue(name, out string v) ? v : null;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (_task != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			var op = new UnityWebRequestAsyncOperation(this);
			_cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			_task = Task.Run(() => Run(_cts.Token));
			return op;
		}

		[Obsolete("Use SendWebRequest")]
		public AsyncOperation Send() => SendWebRequest();

		public void Abort()
		{
			if (_task == null || _done) return;
			_aborted = true;
			_cts.Cancel();
		}

		public void Dispose()
		{
			Abort();
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}

		async Task Run(CancellationToken token)
		{
			long code = 0;
			string err = null;
			Result res = Result.Success;
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			byte[] body = null;
			try
			{
				using var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
				if (uploadHandler != null)
				{
					msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
					string type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
					msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				foreach (var h in _requestHeaders)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
					if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using HttpResponseMessage resp = await _client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false);
				code = (long)resp.StatusCode;
				foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
				foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
				body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
				if (code >= 400)
				{
					res = Result.ProtocolError;
					err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				res = Result.ConnectionError;
				err = _aborted ? "Request aborted" : "Request timeout";
			}
			catch (HttpRequestException e)
			{
				res = Result.ConnectionError;
				err = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message;
			}
			catch (Exception e)
			{
				res = Result.ConnectionError;
				err = e.Message;
			}
			if (downloadHandler != null)
			{
				downloadHandler._data = body ?? new byte[0];
				downloadHandler._isDone = true;
				if (res != Result.Success) downloadHandler.error = err;
			}
			_responseHeaders = headers;
			_responseCode = code;
			_error = err;
			_result = res;
			_done = true;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());

		public static UnityWebRequest Put(string uri, byte[] bodyData) =>
			new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

		public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

		// Like Unity, a DELETE request has no download handler.
		public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

		public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder _body = new StringBuilder();
		public WWWForm() { }
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		/// <summary>
		/// Nothing in this stub appends to _body, so data is always an empty array and a WWW built
		/// from a form posts an empty body; Unity's WWWForm carries the fields added with AddField.
		/// </summary>
		public byte[] data => Encoding.UTF8.GetBytes(_body.ToString());
	}

	// GET without post data, POST with it; yield it in a coroutine to wait for the answer.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest _request;

		public WWW(string url) : this(url, (byte[])null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			_request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(),
				postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
			if (headers != null) foreach (var h in headers) _request.SetRequestHeader(h.Key, h.Value);
			_request.SendWebRequest();
		}

		public string url { get; }
		public override bool keepWaiting => !_request.isDone;
		public bool isDone => _request.isDone;
		/// <summary>
		/// Only 0 before completion and 1 after, with no fraction in between as Unity's WWW gives.
		/// </summary>
		public float progress => _request.isDone ? 1f : 0f;

		public string error
		{
			get
			{
				if (!_request.isDone) return null;
				if (_request.isNetworkError) return _request.error;
				if (_request.responseCode >= 400) return _request.responseCode + " " + ReasonOf(_request.responseCode);
				return null;
			}
		}

		static string ReasonOf(long code) => Enum.IsDefined(typeof(HttpStatusCode), (int)code) ? SplitWords(((HttpStatusCode)(int)code).ToString()) : "";

		static string SplitWords(string s)
		{
			var sb = new StringBuilder();
			foreach (char c in s) { if (char.IsUpper(c) && sb.Length > 0) sb.Append(' '); sb.Append(c); }
			return sb.ToString();
		}

		public byte[] bytes => _request.isDone ? _request.downloadHandler.data ?? new byte[0] : new byte[0];
		public string text => _request.isDone ? DownloadHandler.DecodeText(bytes) : "";

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose() => _request.Dispose();

		public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
	}
}
