/// <summary>
/// A friend's guild in the social graph; GuildId is empty when they are in none.
/// </summary>
public class GuildMembership
{
    public string GuildId;
}
