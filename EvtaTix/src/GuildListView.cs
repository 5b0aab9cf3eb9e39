/*
 * List view of guild rows that forwards each description to GuildItemComponent.SetData.
 */
using UnityEngine;
using UIWidgets;
using EvtaTix.TransactionServer;


public class GuildListView : UIListViewCustom<GuildItemComponent, GuildItemDescription>
{
    bool _isStartedGuildListView = false;

    public override void Start() 
    {
        // Start may be called more than once; only the first call reaches base.Start.
        if(_isStartedGuildListView == true) return;

        _isStartedGuildListView = true;

        base.Start();
    }

	protected override void SetData(GuildItemComponent component, GuildItemDescription item) 
	{
		component.SetData(item);
	}
}
