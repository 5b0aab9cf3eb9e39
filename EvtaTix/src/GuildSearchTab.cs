/*
 * Searches guilds by name and lists the results. OnSearch sends the trimmed input to GuildManager;
 * each GuildSearchEvent then rebuilds the list from its SearchResults, showing the empty label
 * when none came back.
 */
using EvtaTix.TransactionServer;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GuildSearchTab : InteractableUIElement
{
	[SerializeField] private InputField _search;
	[SerializeField] private GuildListView _guildsListView;
	[SerializeField] private Text _empty;

	private void Start()
	{
		Events.Instance.AddListener<GuildSearchEvent>(OnGuildSearchEvent);
		_empty.gameObject.SetActive(false);
		Init();
	}

	public void OnSearch()
	{
		// "  Foo " is searched as "Foo"; an all-space input becomes an empty string and is still
		// sent.
		string name = _search.text.Trim();
		SingletonGameObject<GameManager>.Instance.GuildManager.Search(name);
	}

	private void OnGuildSearchEvent(GuildSearchEvent msg)
	{
		_guildsListView.gameObject.SetActive(true);
		// Every event replaces the previous rows rather than appending to them.
		_guildsListView.Clear();

		if (SingletonGameObject<GameManager>.Instance.GuildManager.SearchResults.Count == 0)
		{
			_empty.gameObject.SetActive(true);
		}
		else
		{
			_empty.gameObject.SetActive(false);

			foreach (var guild in SingletonGameObject<GameManager>.Instance.GuildManager.SearchResults)
			{
				GuildItemDescription desc = new GuildItemDescription
				{
					Icon = SingletonGameObject<ContentManager>.Instance.GetSprite(guild.Icon),
					Language  = LocalizationManager.GetLanguageFromCode(guild.LanguageCode),
					Name = guild.Name,
					Size = guild.Size + "/" + GuildManager.MAX_GUILD_SIZE,
					GuildID = guild.ID
				};

				_guildsListView.Add(desc);
			}
		}
	}

	private void ClearGuilds()
	{
		if (_guildsListView.DataSource.Count > 0)
		{
			_guildsListView.Clear();
		}
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildSearchEvent>(OnGuildSearchEvent);
		ClearGuilds();
		base.OnDestroy();
	}
}
