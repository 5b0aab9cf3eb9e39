namespace EvtaTix.TransactionServer
{
    /// <summary>
    /// A member's role; the names are the server's role strings (GuildMember.Role). A lower value
    /// is a higher rank: promotion is value - 1, demotion value + 1, approving an applicant makes
    /// a MEMBER.
    /// </summary>
    public enum GuildRole
    {
        LEADER,
        CO_LEADER,
        MEMBER,
        APPLICANT,
    }
}
