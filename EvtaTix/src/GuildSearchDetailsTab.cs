/*
 * Shows one guild's details and its member list. Init(GuildData) stores the guild and refreshes,
 * registering for GuildMemberEvent the first time. Refresh fills the header at once and asks
 * GuildManager for members; the rows are built when the event arrives. OnDestroy empties both the
 * rows and GuildManager's member list.
 */
using System;
using EvtaTix.TransactionServer;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GuildSearchDetailsTab : InteractableUIElement
{
	[SerializeField] private GuildMemberListView _guildMemberListView;
	
	[SerializeField] private Text _rank;
	[SerializeField] private Image _icon;
	[SerializeField] private Text _name;
	[SerializeField] private Text _size;
	[SerializeField] private Text _language;
	[SerializeField] private Text _description;
	[SerializeField] private Button _buttonJoin;
	[SerializeField] private Button _buttonFull;
	
	private GuildData _guildData;

	public override void Init()
	{
		Events.Instance.AddListener<GuildMemberEvent>(OnGuildMembersEvent);
		
		Refresh();

		base.Init();
	}

	/// <summary>
	/// Rows are cleared first so the previous guild's members don't linger while the new fetch is
	/// pending.
	/// </summary>
	public void Init(GuildData guildData)
	{
		ClearMembers();
		
		_guildData = guildData;

		if (HasInitialized)
		{
			Refresh();
		}
		else
		{
			Init();
		}
	}

	public override void Refresh()
	{
		// Refresh reads _guildData, so guild data must be stored before it runs; members are
		// filled in by OnGuildMembersEvent.
		SingletonGameObject<GameManager>.Instance.GuildManager.FetchGuildMembers(_guildData.ID);
		SetGuildData();

		base.Refresh();
	}

	public void OnJoinClick()
	{
		GetComponentInParent<GuildRequirementPanelWidget>().OnJoinClick( _guildData.ID);
	}
	
	private void OnGuildMembersEvent(GuildMemberEvent msg)
	{
		// Each answer replaces the rows, so a second fetch before the first answers lists no one
		// twice.
		ClearMembers();

		// Orders by the integer value of the GuildRole named in each Role string; Enum.Parse
		// throws on a name GuildRole lacks, and List.Sort is unstable, so members sharing a role
		// may come in any order.
		SingletonGameObject<GameManager>.Instance.GuildManager.GuildMembers.Sort
		((lhv, rhv) => ((int) Enum.Parse(typeof(GuildRole), lhv.Role)).CompareTo((int) Enum.Parse(typeof(GuildRole), rhv.Role)));

		int rank = 0;

		foreach (var member in SingletonGameObject<GameManager>.Instance.GuildManager.GuildMembers)
		{
			GuildMemberItemDescription desc = new GuildMemberItemDescription
			{
				GuildMember = member,
				ShowScores = false
			};

			// Ranks start at 1 and follow the sorted order, written back onto the shared member
			// objects.
			member.Rank = ++rank;

			if (!string.IsNullOrEmpty(member.FacebookID))
			{
				// desc is declared inside the loop, so each callback sets the icon of its own row;
				// UpdateItems then redraws the list.
				SingletonGameObject<SocialManager>.Instance.GetFriendTexture(member.FacebookID, (texture) =>
				{
					desc.Icon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					_guildMemberListView.UpdateItems();
				});
			}

			_guildMemberListView.Add(desc);
		}
	}

	private void ClearMembers()
	{
		if (_guildMemberListView.DataSource.Count > 0)
		{
			_guildMemberListView.Clear();
		}
	}
	
	private void SetGuildData()
	{
		_name.text = _guildData.Name;
		_description.text = _guildData.Description;
		_language.text = LocalizationManager.GetLanguageFromCode(_guildData.LanguageCode);
		_size.text = _guildData.Size + "/" + GuildManager.MAX_GUILD_SIZE;
		_icon.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(_guildData.Icon);
		
		// A guild at or above the cap counts as full, and exactly one of the two buttons is shown.
		bool isAvailable = _guildData.Size < GuildManager.MAX_GUILD_SIZE;
		
		_buttonJoin.gameObject.SetActive(isAvailable);
		_buttonFull.gameObject.SetActive(!isAvailable);
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildMemberEvent>(OnGuildMembersEvent);
		ClearMembers();
		SingletonGameObject<GameManager>.Instance.GuildManager.ClearMembers();
		base.OnDestroy();
	}
}
