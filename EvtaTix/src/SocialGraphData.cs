/// <summary>
/// What the game knows of one friend who plays: their Facebook user, their guild and the highest
/// level they have won (a level id as text).
/// </summary>
public class SocialGraphData
{
    public FacebookData FacebookData;
    public GuildMembership GuildMembership;
    public string HighestLevel;
}
