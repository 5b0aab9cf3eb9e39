using System;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.TransactionServer;

/// <summary>
/// Hall panel that counts down the current club event and offers entering or leaving it.
/// </summary>
public class GuildHallEventPanel : MonoBehaviour 
{
	//-------------------------------------------------------------------------
	// PRIVATE MEMBERS
	//-------------------------------------------------------------------------

	[SerializeField]
	private Text _countdownText;
	
	[SerializeField]
	private Text _buttonText;
	
	[SerializeField]
	private Image _image;

	private GuildEvent _guildEvent;
	
	//-------------------------------------------------------------------------
	// MONOBEHAVIOUR
	//-------------------------------------------------------------------------

	private void Awake()
	{

	}
	
	//-------------------------------------------------------------------------
	// PUBLIC METHODS
	//-------------------------------------------------------------------------
	
	public void Init(GuildEvent guildEvent)
	{			
		// The panel stays hidden with no event, for an applicant, or when the event has expired
		// and the player is outside the event region; inside it an expired event still shows so
		// the player can leave.
		if ((guildEvent == null) ||
			(guildEvent.HasExpired && !SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.IsEvent) ||
		    GuildUtils.IsApplicant(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember)) 
        {
			gameObject.SetActive(false);
			return;
		}
		
		gameObject.SetActive(true);
			
		_guildEvent = guildEvent;

		bool fallback = false;
		// GetSprite reports through fallback whether the region has no icon of its own; only then
		// is the default icon loaded.
		_image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite("GUILD_EVENT_ICON_" + _guildEvent.RegionID, out fallback);
		if (fallback)
		{
			// Default to first hyper event image (HyperSpinCity)
			_image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite("GUILD_EVENT_ICON_201");
		}

		// The button text follows the current region, and OnButtonPressed must branch on the same
		// test to keep label and action matching.
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.IsEvent)
		{
			// We're in the event
			_buttonText.text = I2.Loc.ScriptLocalization.Get("Club_Event_Exit");
		}
		else
		{
			// We're not in the event yet
			_buttonText.text = I2.Loc.ScriptLocalization.Get("Club_Event_Enter");
		}
	}

	void Update()
	{
		// Update the time remaining
		UpdateTimeRemaining();
	}

	//-------------------------------------------------------------------------
	// PRIVATE METHODS
	//-------------------------------------------------------------------------

	private void UpdateTimeRemaining()
	{
		// The current event from the manager is checked only for null; expiry is read from the
		// event stored by Init, so Init must run before the panel is active or this throws. As in
		// Init, an expired event stays shown inside the event region so the player can leave.
		GuildEvent guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
		if ((guildEvent == null) ||
			(_guildEvent.HasExpired && !SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.IsEvent))
		{
			gameObject.SetActive(false);
			return;
		}

		TimeSpan timeRemaining = _guildEvent.ExpirationTime - SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
		// Clamped so a clock past expiry never shows a negative countdown.
		if (timeRemaining < TimeSpan.Zero)
		{
			timeRemaining = TimeSpan.Zero;
		}
		_countdownText.text = PlayerClockManager.FormatTimeRemaining(timeRemaining);
	}

	//-------------------------------------------------------------------------
	// CALLBACKS
	//-------------------------------------------------------------------------

	public void OnButtonPressed()
	{
		// Inside the event region the press leaves by loading the highest available map; outside
		// it opens the entry popup for the stored event.
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.IsEvent)
		{
			// We're already in the transaction Server event region
        	SingletonGameObject<GameSceneManager>.Instance.LoadHighestAvailableMapScene();
		}
		else
		{
			// We're not in the event yet
			GuildEventPopupController popup = SingletonGameObject<UIManager>.Instance.OpenPopup<GuildEventPopupController>();
			popup.Init(_guildEvent);	
		}
	}
}
