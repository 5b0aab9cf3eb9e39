/// <summary>
/// Names the three kinds of request: Send, Ask and GuildInvite.
/// </summary>
public enum RequestType { Send, Ask, GuildInvite }
