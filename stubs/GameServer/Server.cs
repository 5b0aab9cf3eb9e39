// Stand-in for the game's server and data bucket: the HTTP listener on 127.0.0.1 and the areas it serves.
//
// Paths (base http://127.0.0.1:<port>/):
//   data bucket   GET/PUT /data/<file>                     see DataBucketHandler (no identity needed)
//   game server   /game/...  (client's GAME_SERVER_BASE_URL) identity from header X-Identity-Id
//                 GET  /game/player/progress/{fbUserId}    see PlayerHandler
//                 POST /game/player/facebook
//                 GET  /game/player/inventory              see StoreHandler
//                 POST /game/player/bundle, /level, /quest, /purchase
//                 GET  /game/player/friends, /game/leaderboard/{levelId}, /game/mail
//                 POST /game/mail, /game/mail/accept, /decline see SocialHandler
//                 /game/guild..., /game/guildMember..., /game/guildMessage,
//                 /game/guildDirectMessage..., /game/guildEvent...  see GuildHandler
// Errors are JSON {"error":"..."}: 400 bad body, 401 no identity, 403 no such bucket object,
// 404 unknown path, 405 wrong method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// Usable in-process: new Server(resourcesDir), Start(0) picks a free loopback port, BaseUrl,
	/// Stop(). State lives in memory (State, Bucket) and is lost on Stop. To add an area, write a
	/// handler class with Register(Router) and register it in the constructor.
	/// </summary>
	public sealed class Server
	{
		public const string IdentityHeader = "X-Identity-Id";

		public readonly GameState State = new GameState();
		public readonly DataBucket Bucket;
		public readonly Router Router = new Router();
		/// <summary>Gets one line per request handled; null for none.</summary>
		public Action<string> Log;

		private HttpListener _listener;
		private Task _loop;

		public int Port { get; private set; }
		public string BaseUrl => "http://127.0.0.1:" + Port + "/";

		public Server(string resourcesDir)
		{
			Bucket = new DataBucket(resourcesDir);
			new DataBucketHandler(Bucket).Register(Router);
			new PlayerHandler(State).Register(Router);
			var store = new StoreHandler(State, resourcesDir);
			store.Register(Router);
			new GuildHandler(State, store).Register(Router);
			new GuildEventHandler(State, store, resourcesDir).Register(Router);
			new SocialHandler(State).Register(Router);
		}

		public void Start(int port = 0)
		{
			if (_listener != null)
				throw new InvalidOperationException("already started");
			for (int attempt = 0; ; attempt++)
			{
				int chosen = port != 0 ? port : FreeLoopbackPort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (port == 0 && attempt < 5)
				{
					listener.Close();
					continue;
				}
				_listener = listener;
				Port = chosen;
				break;
			}
			var started = _listener;
			_loop = Task.Run(() => Listen(started));
		}

		public void Stop()
		{
			var listener = _listener;
			if (listener == null)
				return;
			_listener = null;
			listener.Stop();
			listener.Close();
			try
			{
				_loop?.Wait(2000);
			}
			catch (AggregateException)
			{
			}
		}

		/// <summary>Handles a request without a socket (what the listener does for each one).</summary>
		public Response Handle(Request request)
		{
			try
			{
				return Router.Dispatch(request);
			}
			catch (Exception e)
			{
				return Response.Error(500, e.GetType().Name + ": " + e.Message);
			}
		}

		private static int FreeLoopbackPort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task Listen(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				_ = Task.Run(() => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			try
			{
				var request = Read(context.Request);
				var response = Handle(request);
				Log?.Invoke(request.Method + " /" + request.Path + (context.Request.Url.Query ?? "") + " [" + (request.IdentityId ?? "-") + "] -> " + response.Status);
				context.Response.StatusCode = response.Status;
				if (response.Status != 204 && response.Status != 304)
				{
					context.Response.ContentType = response.ContentType;
					context.Response.ContentLength64 = response.Body.Length;
					context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
				}
				context.Response.Close();
			}
			catch (Exception e)
			{
				Log?.Invoke("error serving request: " + e.Message);
				try
				{
					context.Response.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		private static Request Read(HttpListenerRequest http)
		{
			var path = http.Url.AbsolutePath.Trim('/');
			var segments = path.Length == 0 ? new string[0] : path.Split('/');
			for (int i = 0; i < segments.Length; i++)
				segments[i] = Uri.UnescapeDataString(segments[i]);
			var request = new Request
			{
				Method = http.HttpMethod.ToUpperInvariant(),
				Path = string.Join("/", segments),
				Segments = segments,
				IdentityId = http.Headers[IdentityHeader],
			};
			foreach (string key in http.QueryString.AllKeys)
				if (key != null)
					request.Query[key] = http.QueryString[key];
			if (http.HasEntityBody)
			{
				using (var buffer = new MemoryStream())
				{
					http.InputStream.CopyTo(buffer);
					request.BodyBytes = buffer.ToArray();
				}
			}
			return request;
		}
	}
}
