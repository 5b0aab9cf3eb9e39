/// <summary>
/// The club icons to choose from (GUILD_ICON_1 to GUILD_ICON_15), one of them selected.
/// </summary>
public class GuildIconListView : UIListViewCustom<GuildIconItemComponent, GuildIconItemDescription>
{
	public string SelectedIcon { get; private set; }

	/// <summary>
	/// Lists every icon with the given one selected.
	/// </summary>
	public void Show(string selectedIcon)
	{
		SelectedIcon = selectedIcon;
		Clear();
		for (int i = 1; i <= GuildManager.MAX_GUILD_ICON; i++)
		{
			string icon = GuildManager.GUILD_ICON_PREFIX + i;
			Add(new GuildIconItemDescription
			{
				Icon = SingletonGameObject<ContentManager>.Instance.GetSprite(icon),
				Name = icon,
				IsSelected = icon == selectedIcon
			});
		}
	}

	protected override void SetData(GuildIconItemComponent component, GuildIconItemDescription item)
	{
		component.SetData(item);
	}
}
