/// <summary>
/// Rows of the club chat, newest first.
/// </summary>
public class GuildMessageListView : UIListViewCustom<GuildMessageItemComponent, GuildMessageItemDescription>
{
	protected override void SetData(GuildMessageItemComponent component, GuildMessageItemDescription item)
	{
		component.SetData(item);
	}
}
