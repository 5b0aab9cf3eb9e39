using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A movable piece of two colours. It joins lines of either colour; a match next to it clears
    /// the colour of that match, and it goes once both colours are cleared. A match or bonus on the
    /// piece itself takes it at once.
    /// </summary>
    public class DualColorMovableBlocker : BoardBaseObject
    {
        readonly List<BoardPieceColor> _colorsLeft = new List<BoardPieceColor>();

        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            _colorsLeft.Clear();
            _colorsLeft.Add(Info.Color);
            if (Info.SecondaryColor != Info.Color && BoardPieceUtilities.IsRegularColor(Info.SecondaryColor))
            {
                _colorsLeft.Add(Info.SecondaryColor);
            }
        }

        public override void Matched(BoardPieceColor color)
        {
            if (!_colorsLeft.Remove(color))
            {
                return;
            }
            if (_colorsLeft.Count == 0)
            {
                Matched(true);
            }
            else
            {
                Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.LayerRemoval, Multipler = 1 });
            }
        }
    }
}
