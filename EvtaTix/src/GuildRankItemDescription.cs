/*
 * Data for one leaderboard row; Rank stays numeric to choose a rank slot, while Size and Score are
 * display strings.
 */
using UnityEngine;

[System.Serializable]
public class GuildRankItemDescription 
{
	[SerializeField]
    public int Rank;

	[SerializeField]
	public Sprite Icon;
	
	[SerializeField]
	public Sprite ScoreIcon;
	
	[SerializeField]
    public string Name;
	
	[SerializeField]
    public string Size;
	
	[SerializeField]
    public string Score;

	[SerializeField]
	public string GuildID;
}
