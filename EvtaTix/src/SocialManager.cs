using System;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using Facebook.Unity;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The signed-in player's Facebook name and id, the friends who play the game and their progress
/// and clubs (the social graph, fetched from the server at each Facebook login), and the requests
/// sent to them as Facebook app requests that the server puts in their inboxes.
/// </summary>
public class SocialManager : SingletonGameObject<SocialManager>
{
	private readonly List<object> _friends = new List<object>();
	private readonly List<SocialGraphData> _socialGraph = new List<SocialGraphData>();
	private readonly Dictionary<string, Texture2D> _textureById = new Dictionary<string, Texture2D>();
	private readonly Dictionary<string, DateTime> _lifeRequestTimeById = new Dictionary<string, DateTime>();

	public string PlayerName { get; set; }

	public string FacebookId { get; set; }

	/// <summary>
	/// Each friend is a Dictionary&lt;string, object&gt; of the Graph fields, with at least "id".
	/// </summary>
	public List<object> Friends { get { return _friends; } }

	/// <summary>
	/// The friends' Facebook ids, highest levels and guilds as the server last gave them; empty
	/// until the first Facebook login completes.
	/// </summary>
	public List<SocialGraphData> SocialGraph { get { return _socialGraph; } }

	private void Awake()
	{
		Events.Instance.AddListener<AuthEvent>(OnAuth);
	}

	// A completed login has set the player's name and id: the player's profile takes them, and
	// the friends' progress is fetched.
	private void OnAuth(AuthEvent msg)
	{
		if (msg.EventType != AuthEvent.Type.FBLoginRequestComplete)
		{
			return;
		}

		PlayerProfile profile = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerProfile;
		profile.Name = PlayerName;
		profile.FacebookId = FacebookId;
		PlayerTransactionManager.Instance.FetchFriends(result =>
		{
			if (!result.Successful)
			{
				DebugLog.LogWarning("Social graph not fetched: " + result);
				return;
			}

			_socialGraph.Clear();
			_socialGraph.AddRange(JsonConvert.DeserializeObject<List<SocialGraphData>>(result.Data));
			Events.Instance.Raise(new SocialGraphUpdateEvent { GraphData = _socialGraph });
		});
	}

	/// <summary>
	/// Adds the friends not already known, by id.
	/// </summary>
	public void AddFriends(List<object> friends)
	{
		foreach (object friend in friends)
		{
			string id = ((Dictionary<string, object>)friend)["id"].ToString();
			if (!_friends.Exists(known => ((Dictionary<string, object>)known)["id"].ToString() == id))
			{
				_friends.Add(friend);
			}
		}
	}

	/// <summary>
	/// The player's or a friend's picture. There is no picture art here, so each id gets a blank
	/// 100x100 texture of its own, kept for later calls.
	/// </summary>
	public void GetFriendTexture(string facebookId, Action<Texture2D> callback)
	{
		Texture2D texture;
		if (!_textureById.TryGetValue(facebookId, out texture))
		{
			texture = new Texture2D(100, 100);
			texture.name = facebookId;
			_textureById[facebookId] = texture;
		}
		callback(texture);
	}

	/// <summary>
	/// A friend's picture from its URL; nothing is called back when there is no URL or the
	/// download fails.
	/// </summary>
	public void LoadPictureURL(string url, Action<Texture2D> callback)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		StartCoroutine(LoadPicture(url, callback));
	}

	private IEnumerator LoadPicture(string url, Action<Texture2D> callback)
	{
		using (WWW www = new WWW(url))
		{
			yield return www;
			if (www.error != null)
			{
				DebugLog.LogError($"Loading picture {url} failed: {www.error}");
				yield break;
			}
			callback(www.texture);
		}
	}

	/// <summary>
	/// The friends sent or asked for a life in the last day, who are not offered again.
	/// </summary>
	public List<string> ExcludedFriends()
	{
		DateTime now = SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
		List<string> excluded = new List<string>();
		foreach (KeyValuePair<string, DateTime> request in _lifeRequestTimeById)
		{
			if (now - request.Value < TimeSpan.FromSeconds(EvtaTix.Constants.AppConfiguration.LIVES_REQUEST_RESET))
			{
				excluded.Add(request.Key);
			}
		}
		return excluded;
	}

	/// <summary>
	/// Sends a Facebook app request to each friend, its data the request type's name; once it has
	/// gone out, the server puts the request, by type name, in each friend's inbox.
	/// </summary>
	public void SendRequests(List<string> facebookIds, RequestType type)
	{
		string typeName = type.ToString();
		string message = ScriptLocalization.Get("FB_Request_" + typeName);
		FB.AppRequest(message, facebookIds, data: typeName, callback: result =>
		{
			if (result.Error != null)
			{
				DebugLog.LogError($"Sending {typeName} requests failed: {result.Error}");
				return;
			}
			if (!result.Cancelled)
			{
				PlayerTransactionManager.Instance.SendMail(typeName, message, facebookIds, mailResult =>
				{
					if (!mailResult.Successful)
					{
						DebugLog.LogError($"Sending {typeName} mail failed: {mailResult}");
					}
				});
			}
			// Only life requests that went out hold those friends back for a day.
			if (!result.Cancelled && type != RequestType.GuildInvite)
			{
				foreach (string id in facebookIds)
				{
					_lifeRequestTimeById[id] = SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
				}
			}
		});
	}

	/// <summary>
	/// Opens Facebook's request dialog for inviting friends who do not play yet.
	/// </summary>
	public void InviteFriends()
	{
		FB.AppRequest(ScriptLocalization.Get("FB_FriendInvite_NoFriends_Leaderboard"), null, new List<object> { "app_non_users" }, callback: result =>
		{
			if (result.Error != null)
			{
				DebugLog.LogError($"Inviting friends failed: {result.Error}");
			}
		});
	}

	public void OnFacebookLogout()
	{
		PlayerName = null;
		FacebookId = null;
		_friends.Clear();
		_socialGraph.Clear();
		_lifeRequestTimeById.Clear();
		PlayerProfile profile = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerProfile;
		profile.Name = string.Empty;
		profile.FacebookId = string.Empty;
	}
}
