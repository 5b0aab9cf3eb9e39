/// <summary>
/// Club member rows, kept in the order of the members' ranks.
/// </summary>
public class GuildMemberListView : UIListViewCustom<GuildMemberItemComponent, GuildMemberItemDescription>
{
	protected override void SetData(GuildMemberItemComponent component, GuildMemberItemDescription item)
	{
		component.SetData(item);
	}

	public int ItemsComparison(GuildMemberItemDescription lhs, GuildMemberItemDescription rhs)
	{
		return lhs.GuildMember.Rank.CompareTo(rhs.GuildMember.Rank);
	}
}
