/*
 * Data for one chat row: the message, its author as a member, and an icon.
 */
using UnityEngine;
using EvtaTix.TransactionServer;

[System.Serializable]
public class GuildMessageItemDescription 
{
	[SerializeField]
    public Sprite Icon;

	[SerializeField]
	public GuildMessage GuildMessage;
	
	[SerializeField]
	public GuildMember Creator;
}
