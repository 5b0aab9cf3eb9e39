using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EvtaTix.Utilities
{
	/// <summary>
	/// Reads friend lists out of Graph API answers.
	/// </summary>
	public static class FacebookUtils
	{
		public const string FRIENDS_WITH_APP = "friends";
		public const string INVITABLE_FRIENDS = "invitable_friends";

		/// <summary>
		/// The entries of {listKey: {data: [...]}} as Dictionary&lt;string, object&gt; items; an
		/// empty list when the answer has no such list.
		/// </summary>
		public static List<object> DeserializeJSONFriends(string rawResult, string listKey)
		{
			var friends = new List<object>();
			JToken data = JObject.Parse(rawResult).SelectToken(listKey + ".data");
			if (data == null)
			{
				return friends;
			}

			foreach (JToken friend in data)
			{
				friends.Add(friend.ToObject<Dictionary<string, object>>());
			}
			return friends;
		}

		/// <summary>
		/// The picture URL (picture.data.url) of the friend with that id in a list from
		/// DeserializeJSONFriends; null when the friend or the picture is missing.
		/// </summary>
		public static string GetFullPictureUrl(List<object> friends, string id)
		{
			object friend = friends.Find(entry => ((Dictionary<string, object>)entry)["id"].ToString() == id);
			if (friend == null)
			{
				return null;
			}

			JToken url = JObject.FromObject(friend).SelectToken("picture.data.url");
			return url == null ? null : url.ToString();
		}
	}
}
