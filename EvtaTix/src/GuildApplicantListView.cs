/// <summary>
/// Rows of the players asking to join the club, with approve and reject buttons.
/// </summary>
public class GuildApplicantListView : UIListViewCustom<GuildApplicantItemComponent, GuildMemberItemDescription>
{
	protected override void SetData(GuildApplicantItemComponent component, GuildMemberItemDescription item)
	{
		component.SetData(item);
	}
}
