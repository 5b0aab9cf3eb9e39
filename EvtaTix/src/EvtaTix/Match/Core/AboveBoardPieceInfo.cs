namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece over a slot (for example a cage) that holds the piece under it until it is broken.
    /// </summary>
    public class AboveBoardPieceInfo : LayeredPieceInfo
    {
    }
}
