/// <summary>
/// Rows of the clubs on the current event's leaderboard.
/// </summary>
public class GuildEventRankListView : UIListViewCustom<GuildRankItemComponent, GuildRankItemDescription>
{
	protected override void SetData(GuildRankItemComponent component, GuildRankItemDescription item)
	{
		component.SetData(item);
	}
}
