/*
 * Renders one guild chat message in one of two layouts: the me layout when the creator ID equals
 * the signed-in identity, and the default layout for everyone else, including system messages. The
 * default layout also swaps between normal and system backing and arrow. A null description blanks
 * both layouts and hides their role frames but leaves container visibility as it was.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvtaTix.TransactionServer;

public class GuildMessageItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
	private GameObject _defaultContainer;
	
	[SerializeField]
	private Image _defaultIcon;
	
	[SerializeField]
	private Text _defaultName;
	
	[SerializeField]
	private Text _defaultMessage;
	
	[SerializeField]
	private Text _defaultTime;
	
	[SerializeField]
	private Image _defaultBacking;
	
	[SerializeField]
	private Image _defaultArrow;
	
	[SerializeField]
	private Image _systemBacking;
	
	[SerializeField]
	private Image _systemArrow;

	[SerializeField]
	private Image[] _defaultFrames;

	[SerializeField]
	private GameObject _meContainer;
	
	[SerializeField]
	private Image _meIcon;
	
	[SerializeField]
	private Text _meMessage;
	
	[SerializeField]
	private Text _meTime;

	[SerializeField]
	private Image[] _meFrames;
	
	/// <summary>
	/// Member who wrote the message, copied from the description; null after a null description.
	/// </summary>
	public GuildMember Creator
	{
		get;
		set;
	}
	
	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		get { return new GameObject[]{ _defaultIcon.transform.parent.gameObject, _defaultName.gameObject, _defaultMessage.gameObject, _defaultTime.gameObject,
										_meIcon.transform.parent.gameObject, _meMessage.gameObject, _meTime.gameObject }; }
	}
	
	public void SetData(GuildMessageItemDescription item) 
	{
		if (item == null) 
		{
			_defaultIcon.sprite = null;	
			_defaultName.text = string.Empty;
			_defaultMessage.text = string.Empty;
			_defaultTime.text = string.Empty;
			foreach (Image roleFrame in _defaultFrames)
			{
				roleFrame.gameObject.SetActive(false);
			}

			_meIcon.sprite = null;	
			_meMessage.text = string.Empty;
			_meTime.text = string.Empty;
			foreach (Image roleFrame in _meFrames)
			{
				roleFrame.gameObject.SetActive(false);
			}

			Creator = null; 
		}
		else 
		{	
			Creator = item.Creator;

			// Messages whose creator ID equals the signed-in identity use the me layout, which has
			// no name field.
			if (item.GuildMessage.CreatorUserID == SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId)
			{
				_defaultContainer.SetActive(false);
				_meContainer.SetActive(true);

				_meIcon.sprite = item.Icon;
				_meMessage.text = item.GuildMessage.Body;
				_meTime.text = GuildUtils.TimeAgo(PlayerClockManager.DateTimeFromMillisFromEpoch(item.GuildMessage.CreationTimeMillis));
				GuildUtils.SetFrame(item.GuildMessage.CreatorGuildRole, _meFrames);
			}
			else
			{
				_defaultContainer.SetActive(true);
				_meContainer.SetActive(false);
				
				// System messages are those whose creator ID equals the guild system marker; they
				// get their own backing and arrow.
				SetBacking(item.GuildMessage.CreatorUserID == GuildManager.GUILD_SYSTEM_MESSAGE);
				_defaultIcon.sprite = item.Icon;
				// System messages show no name; for any other creator Creator is read, so it has
				// to be set for non-system messages.
				_defaultName.text = item.GuildMessage.CreatorUserID != GuildManager.GUILD_SYSTEM_MESSAGE ? Creator.PlayerName : string.Empty;
				_defaultMessage.text = item.GuildMessage.Body;
				_defaultTime.text = GuildUtils.TimeAgo(PlayerClockManager.DateTimeFromMillisFromEpoch(item.GuildMessage.CreationTimeMillis));
				GuildUtils.SetFrame(item.GuildMessage.CreatorGuildRole, _defaultFrames);
			}
		}
			
		// Both icons are sized and tinted whichever layout is active; an icon left without a
		// sprite turns clear.
		if (SetNativeSize) 
		{  
			_defaultIcon.SetNativeSize();
			_meIcon.SetNativeSize();
		}
		_defaultIcon.color = _defaultIcon.sprite == null ? Color.clear : Color.white;
		_meIcon.color = _meIcon.sprite == null ? Color.clear : Color.white;
	}
	
	/// <summary>
	/// Exactly one backing and arrow pair is active: the system pair when isSystemMessage is true,
	/// the default pair otherwise.
	/// </summary>
	private void SetBacking(bool isSystemMessage)
	{
		_systemBacking.gameObject.SetActive(isSystemMessage);
		_systemArrow.gameObject.SetActive(isSystemMessage);
		_defaultBacking.gameObject.SetActive(!isSystemMessage);
		_defaultArrow.gameObject.SetActive(!isSystemMessage);
	}
}
