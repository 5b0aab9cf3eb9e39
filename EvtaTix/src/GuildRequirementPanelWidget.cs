using EvtaTix.Constants;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club tab of a player in no club: the clubs found by a search, one club's details with its
/// join button, and the form that founds a club for the price of the create bundle. A player who
/// may not take part in clubs yet sees only the requirement. Once the player is in a club, the
/// social panel opens the club tab again, which is then the club hall.
/// </summary>
public class GuildRequirementPanelWidget : WidgetController, StorePopupEventHandler
{
	[SerializeField] private Text _requirement;
	[SerializeField] private GuildSearchTab _search;
	[SerializeField] private GuildSearchDetailsTab _details;
	[SerializeField] private GameObject _createForm;
	[SerializeField] private InputField _name;
	[SerializeField] private InputField _description;
	[SerializeField] private Image _descriptionBacking;
	[SerializeField] private InputField _language;
	[SerializeField] private Toggle _isOpen;
	[SerializeField] private GuildIconListView _icons;
	[SerializeField] private Text _price;

	public override void Init()
	{
		bool canJoin = SingletonGameObject<GameManager>.Instance.GuildManager.CanPlayerParticipateInGuilds;
		_requirement.text = ScriptLocalization.Get("Club_Requirement");
		_requirement.gameObject.SetActive(!canJoin);
		_createForm.SetActive(false);
		_details.gameObject.SetActive(false);
		_search.gameObject.SetActive(canJoin);

		_language.text = LocalizationManager.CurrentLanguageCode;
		_isOpen.isOn = true;
		_icons.Show(GuildManager.GUILD_ICON_PREFIX + 1);
		_price.text = GameStoreData.Instance.GetBundleInfo(Constants.GuildCreateBundleId).CostMap[Constants.HardCurrencyItemID].ToString();
		Events.Instance.AddListener<GuildSetEvent>(OnGuildSet);
		base.Init();
	}

	/// <summary>
	/// A search result's row opens that club's details.
	/// </summary>
	public void OnGuildClick(GuildItemComponent item)
	{
		GuildData guild = SingletonGameObject<GameManager>.Instance.GuildManager.SearchResults.Find(g => g.ID == item.GuildID);
		_search.gameObject.SetActive(false);
		_details.gameObject.SetActive(true);
		_details.Init(guild);
	}

	public void OnBackClick()
	{
		_details.gameObject.SetActive(false);
		_createForm.SetActive(false);
		_search.gameObject.SetActive(true);
	}

	public void OnJoinClick(string guildId)
	{
		if (SingletonGameObject<GameManager>.Instance.GuildManager.CanPlayerParticipateInGuilds)
		{
			SingletonGameObject<GameManager>.Instance.GuildManager.JoinGuild(guildId);
		}
	}

	public void OnCreateClick()
	{
		_search.gameObject.SetActive(false);
		_createForm.SetActive(true);
	}

	/// <summary>
	/// A club needs a name and no bad language; without the gold for the create bundle the store
	/// opens first.
	/// </summary>
	public void OnConfirmCreateClick()
	{
		string description = _description.text.Trim();
		if (_name.text.Trim().Length == 0 || GuildUtils.HasBadLanguage(_name.text) || GuildUtils.HasBadLanguage(description))
		{
			GuildUtils.SetBackingColor(_descriptionBacking, GuildUtils.ErrorColor);
			return;
		}

		GuildUtils.SetBackingColor(_descriptionBacking, Color.white);
		if (!GameStoreData.Instance.CanAffordBundle(Constants.GuildCreateBundleId))
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>().Init(this, "lowfund_guildcreate");
			return;
		}

		SingletonGameObject<GameManager>.Instance.GuildManager.CreateGuild(_name.text.Trim(), description, _icons.SelectedIcon, _language.text.Trim(), _isOpen.isOn);
	}

	public void StorePopupPurchaseCanceled()
	{
	}

	public void StorePopupPurchaseSucceeded()
	{
		OnConfirmCreateClick();
	}

	private void OnGuildSet(GuildSetEvent msg)
	{
		SingletonGameObject<SocialPanelController>.Instance.OpenPanel(SocialPanelController.SocialPanelTabs.Club.ToString());
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildSetEvent>(OnGuildSet);
		base.OnDestroy();
	}
}
