using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The signed-in player's Facebook name and id, and the friends who play the game.
/// </summary>
public class SocialManager : SingletonGameObject<SocialManager>
{
	private readonly List<object> _friends = new List<object>();
	private readonly Dictionary<string, Texture2D> _textureById = new Dictionary<string, Texture2D>();

	public string PlayerName { get; set; }

	public string FacebookId { get; set; }

	/// <summary>
	/// Each friend is a Dictionary&lt;string, object&gt; of the Graph fields, with at least "id".
	/// </summary>
	public List<object> Friends { get { return _friends; } }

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

	public void OnFacebookLogout()
	{
		PlayerName = null;
		FacebookId = null;
		_friends.Clear();
	}
}
