// Stand-in for the game's server and data bucket: the bucket's HTTP area, /data/<file>.
using System;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// GET /data/&lt;file&gt;  200 raw bytes, or 403 when the bucket has no such object (as S3 answers).
	/// PUT /data/&lt;file&gt;  body replaces the object (or adds it); 200 {"file","hash"}; 400 outside
	///                 the bucket's folders. The hashes file is always computed.
	/// No identity needed.
	/// </summary>
	public sealed class DataBucketHandler
	{
		private readonly DataBucket _bucket;

		public DataBucketHandler(DataBucket bucket)
		{
			_bucket = bucket;
		}

		public void Register(Router router)
		{
			router.Map("GET", "data/{*file}", Get, anonymous: true);
			router.Map("PUT", "data/{*file}", Put, anonymous: true);
		}

		private Response Get(Request request)
		{
			var key = _bucket.ToKey(request.Param("file"));
			var content = key == null ? null : _bucket.Read(key);
			if (content == null)
				return Response.Error(403, "AccessDenied");
			return Response.Bytes(content);
		}

		private Response Put(Request request)
		{
			var key = _bucket.ToKey(request.Param("file"));
			if (key == null)
				return Response.Error(400, "not a file of the bucket's folders: " + string.Join(", ", _bucket.Folders));
			_bucket.Replace(key, request.BodyBytes);
			return Response.Json(new { file = request.Param("file"), hash = DataBucket.Hash(request.BodyBytes) });
		}
	}
}
