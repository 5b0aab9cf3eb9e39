/// <summary>
/// What the game knows of one friend who plays: their Facebook user and their guild.
/// </summary>
public class SocialGraphData
{
    public FacebookData FacebookData;
    public GuildMembership GuildMembership;
}
