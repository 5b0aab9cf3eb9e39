/*
 * Shows one guild event quest row: icon, description, "done/total" progress, and a claim button,
 * checkmark or progress bar chosen by State. Claiming checks that the current guild event is still
 * running, disables the button, reports the claim for that event and the stored quest ID, and
 * raises a map HUD event.
 */
using System;
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvtaTix.TransactionServer;

public class GuildRewardItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
	private Image _icon;
	
	[SerializeField]
	private Image _checkmarkIcon;

	[SerializeField]
	private Text _description;
	
	[SerializeField]
	private Text _progress;

	[SerializeField]
    private Button _claimButton;

	[SerializeField]
    private Progressbar _rewardProgressBar;

	private GuildRewardItemDescription _data;
	
	/// <summary>
	/// Reads the stored description, so it throws if called before SetData or after a null one.
	/// </summary>
	public string QuestID
	{
		get { return _data.QuestID;}
	}
	
	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		get { return new GameObject[]{ Icon.transform.parent.gameObject, Description.gameObject, Progress.gameObject }; }
	}
	
	public Image Icon 
	{
		get { return _icon; }
	}
	
	public Text Description 
	{
		get { return _description; }
	}
	
	public Text Progress 
	{
		get { return _progress; }
	}
	
	public void SetData(GuildRewardItemDescription item) 
	{
		_data = item;
		
		if (item == null) 
		{
			Icon.sprite = null;
			Description.text = string.Empty;
			Progress.text = string.Empty;
		}
		else 
		{	
			Icon.sprite = item.Icon;
			Description.text = item.Description;
			// For example Progress 3 and Total 10 give "3/10".
			Progress.text = item.Progress.ToString() + "/" + item.Total.ToString();
		}
			
		if (SetNativeSize) 
		{  
			Icon.SetNativeSize();
		}
		Icon.color = Icon.sprite == null ? Color.clear : Color.white;

		// Claim button
		_claimButton.interactable = true;
		// The button is re-enabled just above on every call, so a reused row starts clickable
		// again; a null item hides all three state widgets.
		if (item == null)
		{
			_claimButton.gameObject.SetActive(false);
			_checkmarkIcon.gameObject.SetActive(false);
			_rewardProgressBar.gameObject.SetActive(false);
		}
		else if (item.State == GuildRewardItemDescription.RewardState.Claimable)
		{
			_claimButton.gameObject.SetActive(true);
		
			// Listeners are cleared before adding, so a row bound many times still claims only
			// once per click.
			_claimButton.onClick.RemoveAllListeners();
			_claimButton.onClick.AddListener(OnClaimButtonClicked);
	
			_checkmarkIcon.gameObject.SetActive(false);
			_rewardProgressBar.gameObject.SetActive(false);
		}
		else if (item.State == GuildRewardItemDescription.RewardState.Checkmark)
		{
			_claimButton.gameObject.SetActive(false);	
			
			_checkmarkIcon.gameObject.SetActive(true);
			_rewardProgressBar.gameObject.SetActive(false);
		}
		else
		{
			_checkmarkIcon.gameObject.SetActive(false);
			_claimButton.gameObject.SetActive(false);

			_rewardProgressBar.gameObject.SetActive(true);
			// Incomplete, and any state other than the two above, shows the bar; 3 of 8 gives
			// 37.5, truncated to 37.
			_rewardProgressBar.Value = (int)(((float)item.Progress / (float)item.Total) * 100f);
		}
	}

    private void OnClaimButtonClicked()
    {
		// We only report the claim if the event is still valid
		GuildEvent guildEvent = SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent();
		// No claim is reported when there is no current event or it has expired; the button stays
		// enabled.
		if ((guildEvent == null) || (guildEvent.HasExpired))
		{
			return;
		}
		
        // Kick off the claim
        _claimButton.interactable = false;
        // The button is disabled before reporting so repeated taps don't send the claim twice;
        // only the next SetData re-enables it.
        SingletonGameObject<PlayerPersistenceManager>.Instance.ReportClaimEventQuest(SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent().ID, _data.QuestID);

        // broadcast claim
        MapHUDEvent socialPanelQuestClaim = new MapHUDEvent();
        socialPanelQuestClaim.EventType = MapHUDEvent.Type.SOCIAL_PANEL_QUEST_ITEM_CLAIMED;
        Events.Instance.Raise(socialPanelQuestClaim);
    }

    public Transform GetClaimButtonTransform()
    {
        return _claimButton.gameObject.transform;
    }
}
