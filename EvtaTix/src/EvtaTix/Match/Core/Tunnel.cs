namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One end of a portal on a slot.
    /// </summary>
    public class Tunnel
    {
        public Tunnel(Portal portal, PortalInfo info, bool isOutlet)
        {
            Portal = portal;
            Info = info;
            IsOutlet = isOutlet;
        }

        public Portal Portal { get; private set; }

        public PortalInfo Info { get; private set; }

        public bool IsOutlet { get; private set; }
    }
}
