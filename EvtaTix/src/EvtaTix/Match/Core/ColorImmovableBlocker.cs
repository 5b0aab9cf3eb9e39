namespace EvtaTix.Match.Core
{
    /// <summary>
    /// An immovable blocker of one colour: a match next to it takes a layer only when the match is
    /// of its colour; a bonus blast always does.
    /// </summary>
    public class ColorImmovableBlocker : BoardBaseObject
    {
        public override void Matched(BoardPieceColor color)
        {
            if (color == Info.Color)
            {
                Matched(true);
            }
        }
    }
}
