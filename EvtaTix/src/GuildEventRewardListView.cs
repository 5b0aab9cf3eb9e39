/*
 * Binds each reward row by handing its description straight to the row component's SetData.
 */
using UnityEngine;
using EvtaTix.TransactionServer;

public class GuildEventRewardListView : UIListViewCustom<GuildRewardItemComponent, GuildRewardItemDescription> 
{
	protected override void SetData(GuildRewardItemComponent component, GuildRewardItemDescription item) 
	{
		component.SetData(item);
	}
}
