/// <summary>
/// One row per club member the player has direct messages with.
/// </summary>
public class GuildDMSummaryListView : UIListViewCustom<GuildDMSummaryItemComponent, GuildDMSummaryItemDescription>
{
	protected override void SetData(GuildDMSummaryItemComponent component, GuildDMSummaryItemDescription item)
	{
		component.SetData(item);
	}
}
