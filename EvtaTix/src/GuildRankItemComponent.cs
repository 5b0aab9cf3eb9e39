/*
 * Fills one guild leaderboard row from a GuildRankItemDescription. The rank is drawn with one of
 * several parallel text and backing slots: SetData first hides every slot, then SetRank shows the
 * one chosen for the rank.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuildRankItemComponent : ListViewItem, IResizableItem 
{
	[SerializeField]
    private Image _icon;
	
	[SerializeField]
    private Text _name;
	
	/// <summary>
	/// Parallel to _rankBacking; SetData walks both by _rankBacking's length, so this needs at
	/// least that many entries.
	/// </summary>
	[SerializeField]
    private Text[] _rank;
	
	[SerializeField]
	private Image[] _rankBacking;
	
	[SerializeField]
	private Text _score;

	[SerializeField]
	private Text _size;

	[SerializeField]
	private Image _scoreIcon;

	public bool SetNativeSize = true;
	
	public GameObject[] ObjectsToResize
	{
		get { return new GameObject[]{ Icon.transform.parent.gameObject, ScoreIcon.transform.parent.gameObject, Name.gameObject, Size.gameObject, Score.gameObject }; }
	}
	
	public Image Icon 
	{
		get { return _icon; }
	}

	public Image ScoreIcon 
	{
		get { return _scoreIcon; }
	}

	public Text Name 
	{
		get { return _name; }
	}
	
	public Text[] Rank 
	{
		get { return _rank; }
	}
	
	public Text Size 
	{
		get { return _size; }
	}
	
	public Text Score 
	{
		get { return _score; }
	}
	
	public void SetData(GuildRankItemDescription item) 
	{
		// Hiding every slot first means only SetRank's slot is visible, and a null item shows
		// none.
		for (int i = 0; i < _rankBacking.Length; i++)
		{
			_rankBacking[i].gameObject.SetActive(false);
			_rank[i].gameObject.SetActive(false);
		}
		
		if (item == null) 
		{
			Icon.sprite = null;
			ScoreIcon.sprite = null;
			Name.text = string.Empty;
			Size.text = string.Empty;
			Score.text = string.Empty;
		}
		else 
		{	
			Icon.sprite = item.Icon;
			ScoreIcon.sprite = item.ScoreIcon;
			Name.text = item.Name;
			Size.text = item.Size;
			Score.text = item.Score;
			SetRank(item.Rank);
		}
			
		if (SetNativeSize) 
		{  
			Icon.SetNativeSize();
			ScoreIcon.SetNativeSize();
		}
		Icon.color = Icon.sprite == null ? Color.clear : Color.white;
		ScoreIcon.color = ScoreIcon.sprite == null ? Color.clear : Color.white;
	}
	
	private void SetRank(int rank)
	{
		int index;
		// Ranks 1 to 4 map to slots 0 to 3; any other rank, such as 0 or 12, also uses slot 3 but
		// still prints its own number, for example "12".
		switch (rank)
		{
			case 1: 
			case 2: 
			case 3: 
			case 4:  index = rank - 1; break;
			default: index = 3; break;
		}

		_rankBacking[index].gameObject.SetActive(true);
		_rank[index].gameObject.SetActive(true);
		_rank[index].text = rank.ToString();
	}
}
