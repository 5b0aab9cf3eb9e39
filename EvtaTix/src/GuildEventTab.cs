/*
 * Shows the current guild event's title, description, image and a live countdown. Init caches the
 * event and fills the view at once, or, if there is no event yet, waits for a single
 * UpdatedGuildEventListEvent to fetch and show it. Update redraws the countdown each frame until
 * the event runs out, then swaps the timer for the expired text, which also ends further countdown
 * work.
 */
#region

using EvtaTix.Constants;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;
using System;

#endregion

public class GuildEventTab : WidgetController {
    #pragma warning disable

    /// <summary>
    /// The text component for the event's title
    /// </summary>
    [SerializeField] private Text _eventTitle;

    /// <summary>
    /// The text component for the event's description
    /// </summary>
    [SerializeField] private Text _eventDescription;

    /// <summary>
    /// The text component for the event's time remaining
    /// </summary>
    [SerializeField] private Text _eventTimer;

    /// <summary>
    /// The image component for the event's image
    /// </summary>
    [SerializeField] private Image _eventImage;

    /// <summary>
    /// The button for bringing up the event information popup
    /// </summary>
    [SerializeField] private Button _eventInfoButton;

    [SerializeField] private Tabs _tabs;
    
    [SerializeField] private GameObject _eventExpiredText;

    // cache
    private RegionData _eventRegionData;
    /// <summary>
    /// Null until an event is known; SetData and Update do nothing while it is null.
    /// </summary>
    private GuildEvent _guildEvent;

    public override void Init() {
        _guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
        if (_guildEvent != null) {
            SetData();
        }
        else {
            Events.Instance.AddListener<UpdatedGuildEventListEvent>(OnUpdateGuildEvent);
        }
        base.Init();
    }

    public void OnEventInfoClick() {
        SingletonGameObject<UIManager>.Instance.OpenPopup<GuildEventPopupController>().Init(_guildEvent);
    }

    private void OnUpdateGuildEvent(UpdatedGuildEventListEvent msg) {
        // Removing the listener first makes this a one-shot: later list updates do not replace the
        // cached event.
        Events.Instance.RemoveListener<UpdatedGuildEventListEvent>(OnUpdateGuildEvent);
        _guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();

        SetData();
    }

    private void SetData() {
        if (_guildEvent == null) {
            return;
        }

        _eventRegionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(_guildEvent.RegionID);

        _eventTitle.text = I2.Loc.ScriptLocalization.Get(_eventRegionData.Name);
        _eventDescription.text = I2.Loc.ScriptLocalization.Get(_eventRegionData.Description);
        // The image sprite is looked up by a fixed prefix joined with the event's region id.
        _eventImage.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite("GUILD_EVENT_IMAGE_" + _guildEvent.RegionID);
    
        // set expired text
        if (_guildEvent.HasExpired) {
            _eventExpiredText.SetActive(true);
            _eventTimer.gameObject.SetActive(false);
        } else {
            _eventExpiredText.SetActive(false);
            _eventTimer.gameObject.SetActive(true);
        }
    }

    private void Update() {
        // no event
		if (_guildEvent == null) {
            return;
        }
        // event is expired
        if (_eventExpiredText.activeInHierarchy) {
            return;
		}
		// An expired event counts as zero remaining; otherwise the remaining time is the
		// expiration minus the server clock, not the device clock.
		TimeSpan timeRemaining =  _guildEvent.HasExpired ? TimeSpan.Zero : _guildEvent.ExpirationTime - SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime;
        _eventTimer.text = PlayerClockManager.FormatTimeRemaining(timeRemaining);
        // Reaching exactly zero hides the timer and shows the expired text, which makes the check
        // above return on later frames.
        if (timeRemaining == TimeSpan.Zero) {
            _eventExpiredText.SetActive(true);
            _eventTimer.gameObject.SetActive(false);
        }
    }

    public override void OnDestroy() {
        // Removes the listener in case no event update arrived before destruction.
        Events.Instance.RemoveListener<UpdatedGuildEventListEvent>(OnUpdateGuildEvent);
        base.OnDestroy();
    }

    public void SelectTab(string tabName) {
        _tabs.SelectTab(tabName);
    }

    public Tab GetSelectedTab() {
        return _tabs.SelectedTab;
    }

    public GameObject GetTabsGameObject() {
        return _tabs.gameObject;
    }
}
