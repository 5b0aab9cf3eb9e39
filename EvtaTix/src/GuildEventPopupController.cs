/*
 * Shows a guild event's region in a popup. It fills localized texts and images, counts down to the
 * event's expiration, and on play either closes back into the current region or loads the event's
 * map. Init(GuildEvent) stores the event that the other methods read, then runs the parameterless
 * Init. Update ticks the timer every frame and calls SetUIState when the remaining time hits zero;
 * SetUIState switches the panel to its expired look and disables the play button.
 */
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class GuildEventPopupController : PopupController
{
	[SerializeField] private Image _eventImage;
	[SerializeField] private Text _eventTitleText;
	[SerializeField] private Text _eventDescription;
	[SerializeField] private Text _eventDetails;
	[SerializeField] private Text _timerText;
	[SerializeField] private Image _rewardImage;
	[SerializeField] private GameObject _eventEndsInText;
	[SerializeField] private GameObject _eventExpiredText;
	[SerializeField] private Button _playBtn;
	private RegionData _eventRegionData;
	private GuildEvent _guildEvent;

	public override void Init()
	{
		base.Init();
		// Without stored event data the popup is left unfilled and no region data is set, so
		// Update returns early on every frame.
		if (_guildEvent == null)
		{
			DebugLog.LogError("No guild event data for popup");
			return;
		}
		_eventRegionData =
			SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(_guildEvent
				.RegionID);
		if (_eventRegionData == null)
		{
			DebugLog.LogError("Initializing guild event popup without event region data");
			return;
		}
		_eventDescription.text = I2.Loc.ScriptLocalization.Get(_eventRegionData.Description);
		_eventTitleText.text = I2.Loc.ScriptLocalization.Get(_eventRegionData.Name);
		_eventDetails.text = I2.Loc.ScriptLocalization.Get(_eventRegionData.Details);
		// An empty reward id leaves the reward image untouched. Items tagged as vehicles take
		// their sprite from the vehicle utilities, and all others from the content manager.
		string invId = _eventRegionData.EventRewardToShow;
		if (!string.IsNullOrEmpty(invId))
		{
			if (SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.ItemHasTag(invId,
				    EvtaTix.Store.InventoryItem.Tag.VEHICLE))
			{
				_rewardImage.sprite = VehicleUtilities.GetSprite(invId);
			}
			else
			{
				_rewardImage.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(invId);
			}
		}
		// The sprite key is built from the region id, e.g. region 7 gives GUILD_EVENT_IMAGE_7.
		_eventImage.sprite =
			SingletonGameObject<ContentManager>.Instance.GetSprite("GUILD_EVENT_IMAGE_" +
				_guildEvent.RegionID);
		SetUIState();
	}

	public void Init(GuildEvent eventData)
	{
		_guildEvent = eventData;
		Init();
	}

	public void OnPlayEvent()
	{
		if (_guildEvent.HasExpired)
		{
			return;
		}
		// If the player is already in the event's region, the popup and social panel close instead
		// of reloading that map.
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion ==
		    _eventRegionData)
		{
			OnCancel();
			SingletonGameObject<SocialPanelController>.Instance.ClosePanel();
		}
		else
		{
			SingletonGameObject<GameSceneManager>.Instance.LoadMapSceneIfAvailable(_eventRegionData
				.DataId);
			ClosePopup();
		}
	}

	public override void Update()
	{
		base.Update();
		// Once the expired label is showing, the timer stops refreshing.
		if (_eventRegionData == null || _eventExpiredText.activeInHierarchy)
		{
			return;
		}
		// Remaining time is expiration minus server time, e.g. expiry 12:00:00 and server time
		// 11:58:30 give 1:30. It is forced to zero once HasExpired reports true.
		System.TimeSpan timeRemaining = _guildEvent.HasExpired
			? System.TimeSpan.Zero
			: _guildEvent.ExpirationTime -
			SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
		_timerText.text = PlayerClockManager.FormatTimeRemaining(timeRemaining);
		// Only an exact zero triggers the switch. SetUIState then shows the expired label, so
		// later frames stop at the early return.
		if (timeRemaining == System.TimeSpan.Zero)
		{
			SetUIState();
		}
	}

	private void SetUIState()
	{
		if (_guildEvent.HasExpired)
		{
			_eventExpiredText.SetActive(true);
			_eventEndsInText.SetActive(false);
			_timerText.gameObject.SetActive(false);
			_playBtn.interactable = false;
		}
		else
		{
			_eventExpiredText.SetActive(false);
			_eventEndsInText.SetActive(true);
			_timerText.gameObject.SetActive(true);
			_playBtn.interactable = true;
		}
	}
}
