/// <summary>
/// The direct messages between the player and one club member, newest first.
/// </summary>
public class GuildDMListView : UIListViewCustom<GuildDMItemComponent, GuildDMItemDescription>
{
	protected override void SetData(GuildDMItemComponent component, GuildDMItemDescription item)
	{
		component.SetData(item);
	}
}
