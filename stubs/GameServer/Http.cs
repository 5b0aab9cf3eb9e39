// Stand-in for the game's server and data bucket: the request and response as the handlers see them.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>One HTTP request, already read: path segments (unescaped), body, caller identity.</summary>
	public sealed class Request
	{
		public string Method;
		public string Path;
		public string[] Segments;
		public Dictionary<string, string> Params = new Dictionary<string, string>();
		/// <summary>The query string's parameters, unescaped.</summary>
		public Dictionary<string, string> Query = new Dictionary<string, string>();
		public byte[] BodyBytes = Array.Empty<byte>();
		/// <summary>The player's identity from header X-Identity-Id; null when absent.</summary>
		public string IdentityId;

		public string Body => Encoding.UTF8.GetString(BodyBytes);

		/// <summary>The body as a JSON object; null when it is not one.</summary>
		public JObject JsonBody()
		{
			try
			{
				return JObject.Parse(Body);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public string Param(string name) => Params.TryGetValue(name, out var v) ? v : null;
	}

	public sealed class Response
	{
		public int Status = 200;
		public string ContentType = "application/json";
		public byte[] Body = Array.Empty<byte>();

		public static Response Json(object value, int status = 200) =>
			new Response { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };

		public static Response Bytes(byte[] body, string contentType = "application/octet-stream") =>
			new Response { Status = 200, ContentType = contentType, Body = body };

		public static Response NoContent() => new Response { Status = 204 };

		public static Response Error(int status, string message) => Json(new { error = message }, status);
	}
}
