namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece that matches cannot take; it leaves the board, and counts for the objectives, when
    /// it reaches a collector.
    /// </summary>
    public class Collectible : BoardBaseObject
    {
        public override void Matched(bool isAjacentMatch = false, float visualDelay = 0)
        {
            if (IsCaged)
            {
                MatchAbovePiece(visualDelay);
            }
        }

        public override void Matched(BoardPieceColor color)
        {
        }

        public void Collected()
        {
            if (IsDestroyed)
            {
                return;
            }

            IsDestroyed = true;
            Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.Collect, Multipler = 1 });
            RaiseCollectionEvent(0f);
            GameBoard.DestroyPiece(this, 0f);
        }
    }
}
