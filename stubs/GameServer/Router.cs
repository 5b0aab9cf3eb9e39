// Stand-in for the game's server and data bucket: maps method + path pattern to a handler.
using System;
using System.Collections.Generic;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// Patterns are '/'-separated segments; "{name}" captures one segment into Request.Params,
	/// "{*name}" (last only) captures the rest of the path. Routes that are not anonymous answer
	/// 401 when the request has no X-Identity-Id. Handlers run one at a time (one lock for all state).
	/// </summary>
	public sealed class Router
	{
		private sealed class Route
		{
			public string Method;
			public string[] Pattern;
			public bool Anonymous;
			public Func<Request, Response> Handler;
		}

		private readonly List<Route> _routes = new List<Route>();
		private readonly object _sync = new object();

		public void Map(string method, string pattern, Func<Request, Response> handler, bool anonymous = false)
		{
			_routes.Add(new Route { Method = method.ToUpperInvariant(), Pattern = pattern.Trim('/').Split('/'), Anonymous = anonymous, Handler = handler });
		}

		public Response Dispatch(Request request)
		{
			bool pathKnown = false;
			foreach (var route in _routes)
			{
				var captured = Match(route.Pattern, request.Segments);
				if (captured == null)
					continue;
				pathKnown = true;
				if (route.Method != request.Method)
					continue;
				if (!route.Anonymous && string.IsNullOrEmpty(request.IdentityId))
					return Response.Error(401, "missing X-Identity-Id");
				request.Params = captured;
				lock (_sync)
				{
					return route.Handler(request);
				}
			}
			return pathKnown ? Response.Error(405, "method not allowed") : Response.Error(404, "no such path");
		}

		private static Dictionary<string, string> Match(string[] pattern, string[] segments)
		{
			var captured = new Dictionary<string, string>();
			for (int i = 0; i < pattern.Length; i++)
			{
				var p = pattern[i];
				if (p.StartsWith("{*"))
				{
					if (i >= segments.Length)
						return null;
					captured[p.Substring(2, p.Length - 3)] = string.Join("/", segments, i, segments.Length - i);
					return captured;
				}
				if (i >= segments.Length)
					return null;
				if (p.StartsWith("{"))
					captured[p.Substring(1, p.Length - 2)] = segments[i];
				else if (!string.Equals(p, segments[i], StringComparison.Ordinal))
					return null;
			}
			return pattern.Length == segments.Length ? captured : null;
		}
	}
}
