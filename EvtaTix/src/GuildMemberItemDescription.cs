/*
 * Data for one member row; ShowScores starts true, so scores show unless cleared.
 */
using UnityEngine;
using EvtaTix.TransactionServer;

[System.Serializable]
public class GuildMemberItemDescription 
{
	[SerializeField]
    public Sprite Icon;
	
	[SerializeField]
    public Sprite ScoreIcon;
	
	public GuildMember GuildMember;

	public bool ShowScores = true;
}
