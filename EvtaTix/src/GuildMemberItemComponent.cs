/*
 * Shows one guild member row: SetData copies the member's name, localized role, rank and score
 * into text fields, lights the frame for the member's role and keeps the member in GuildMember. A
 * null description clears every field and hides all role frames. The score and its token are shown
 * only when the description is non-null and its ShowScores is set.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EvtaTix.TransactionServer;

public class GuildMemberItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
	private Image _icon;
	
	[SerializeField]
	private Text _name;
	
	[SerializeField]
	private Text _role;

	[SerializeField]
	private Text _rank;

	[SerializeField]
	private Text _score;

	[SerializeField]
	private Image _scoreToken;

	[SerializeField]
	private Image[] _roleFrames;
	
	/// <summary>
	/// The member from the last SetData call, or null after a null description.
	/// </summary>
	public GuildMember GuildMember
	{
		get;
		set;
	}
	
	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		get { return new GameObject[]{ Icon.transform.parent.gameObject, Name.gameObject, Role.gameObject, Rank.gameObject, Score.gameObject, ScoreToken.gameObject }; }
	}
	
	public Image Icon 
	{
		get { return _icon; }
	}
	
	public Text Name 
	{
		get { return _name; }
	}
	
	public Text Role 
	{
		get { return _role; }
	}
	
	public Text Rank 
	{
		get { return _rank; }
	}
	
	public Text Score 
	{
		get { return _score; }
	}
	
	public Image ScoreToken 
	{
		get { return _scoreToken; }
	}
	
	public void SetData(GuildMemberItemDescription item) 
	{
		if (item == null) 
		{
			Icon.sprite = null;	
			Name.text = string.Empty;
			Role.text = string.Empty;
			Rank.text = string.Empty;
			Score.text = string.Empty;
			ScoreToken.sprite = null;
			GuildMember = null; 
			foreach (Image roleFrame in _roleFrames)
			{
				roleFrame.gameObject.SetActive(false);
			}
		}
		else 
		{	
			Icon.sprite = item.Icon;
			Name.text = item.GuildMember.PlayerName;
			// The role text is looked up as a localization key made of the guild role prefix
			// joined with the role value.
			Role.text = I2.Loc.ScriptLocalization.Get(GuildManager.GUILD_ROLE_PREFIX + item.GuildMember.Role);
			Rank.text = item.GuildMember.Rank.ToString();
			Score.text = item.GuildMember.Score.ToString();
			ScoreToken.sprite = item.ScoreIcon;
			GuildMember = item.GuildMember; 
			// Frame selection is left to GuildUtils.SetFrame, which gets the role and the whole
			// frame array.
			GuildUtils.SetFrame(item.GuildMember.Role, _roleFrames);
		}
			
		if (SetNativeSize) 
		{  
			Icon.SetNativeSize();
		}
		
		Icon.color = Icon.sprite == null ? Color.clear : Color.white;

		// Visibility is handled after both branches, so a null item also hides the score and its
		// token.
		if (item == null || item.ShowScores == false)
		{
			Score.gameObject.SetActive(false);
			ScoreToken.gameObject.SetActive(false);
		}
		else
		{
			Score.gameObject.SetActive(true);
			ScoreToken.gameObject.SetActive(true);
		}
	}
}
