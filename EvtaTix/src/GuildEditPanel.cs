using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leader's form for the club's description, message of the day, icon, language and whether
/// anyone may join; saved changes return to the member list.
/// </summary>
public class GuildEditPanel : InteractableUIElement
{
	[SerializeField] private InputField _description;
	[SerializeField] private Image _descriptionBacking;
	[SerializeField] private InputField _motd;
	[SerializeField] private InputField _language;
	[SerializeField] private Toggle _isOpen;
	[SerializeField] private GuildIconListView _icons;

	public override void Init()
	{
		GuildData guild = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild;
		_description.text = guild.Description;
		_motd.text = guild.MOTD;
		_language.text = guild.LanguageCode;
		_isOpen.isOn = guild.IsOpen;
		_icons.Show(guild.Icon);
		Events.Instance.AddListener<GuildUpdateEvent>(OnGuildUpdate);
		base.Init();
	}

	/// <summary>
	/// A description or message with bad language tints the description's backing and is not sent.
	/// </summary>
	public void OnSaveClick()
	{
		string description = _description.text.Trim();
		string motd = _motd.text.Trim();
		if (GuildUtils.HasBadLanguage(description) || GuildUtils.HasBadLanguage(motd))
		{
			GuildUtils.SetBackingColor(_descriptionBacking, GuildUtils.ErrorColor);
			return;
		}

		GuildUtils.SetBackingColor(_descriptionBacking, Color.white);
		SingletonGameObject<GameManager>.Instance.GuildManager.UpdateGuild(description, _icons.SelectedIcon, _language.text.Trim(), _isOpen.isOn, motd);
	}

	private void OnGuildUpdate(GuildUpdateEvent msg)
	{
		Events.Instance.RemoveListener<GuildUpdateEvent>(OnGuildUpdate);
		GetComponentInParent<GuildMembersTab>().OnSetDefault();
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildUpdateEvent>(OnGuildUpdate);
		base.OnDestroy();
	}
}
