using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One match around an origin piece: the horizontal and vertical lines through it (both start
    /// with the origin), how many pieces lie on each side, the bonus it creates and the pieces next
    /// to it that the match affects.
    /// </summary>
    public class MatchInfo
    {
        readonly List<BoardBaseObject> _affectedAdjacentPieces = new List<BoardBaseObject>();

        public MatchInfo(BoardBaseObject origin) : this(origin, false)
        {
        }

        /// <summary>
        /// A special match sets off a piece on its own (for example a bonus made after a win), with
        /// no line of matching pieces.
        /// </summary>
        public MatchInfo(BoardBaseObject origin, bool isSpecial)
        {
            Origin = origin;
            IsSpecialMatch = isSpecial;
            HorizontalMatchedPieces = new List<BoardBaseObject> { origin };
            VerticalMatchedPieces = new List<BoardBaseObject> { origin };
        }

        public BoardBaseObject Origin { get; private set; }

        public bool IsSpecialMatch { get; private set; }

        public bool IsComboMatch
        {
            get { return Origin is BonusComboPiece; }
        }

        public List<BoardBaseObject> HorizontalMatchedPieces { get; set; }

        public List<BoardBaseObject> VerticalMatchedPieces { get; set; }

        public int LeftMatchCount { get; set; }

        public int RightMatchCount { get; set; }

        /// <summary>
        /// Pieces in higher rows.
        /// </summary>
        public int UpMatchCount { get; set; }

        public int DownMatchCount { get; set; }

        public BonusInfo CreatedBonus { get; set; }

        public List<BoardBaseObject> AffectedAdjacentPieces
        {
            get { return _affectedAdjacentPieces; }
        }

        /// <summary>
        /// Both lines without repeats (the origin is in both).
        /// </summary>
        public List<BoardBaseObject> AllMatchedPieces
        {
            get
            {
                List<BoardBaseObject> all = new List<BoardBaseObject>(HorizontalMatchedPieces);
                foreach (BoardBaseObject piece in VerticalMatchedPieces)
                {
                    if (!all.Contains(piece))
                    {
                        all.Add(piece);
                    }
                }
                return all;
            }
        }

        public void AddHorizontalMatch(BoardBaseObject piece, bool isLeft)
        {
            HorizontalMatchedPieces.Add(piece);
            if (isLeft)
            {
                LeftMatchCount++;
            }
            else
            {
                RightMatchCount++;
            }
        }

        public void AddVerticalMatch(BoardBaseObject piece, bool isUp)
        {
            VerticalMatchedPieces.Add(piece);
            if (isUp)
            {
                UpMatchCount++;
            }
            else
            {
                DownMatchCount++;
            }
        }

        public void AddAffectedNeighbor(BoardBaseObject piece)
        {
            if (!_affectedAdjacentPieces.Contains(piece))
            {
                _affectedAdjacentPieces.Add(piece);
            }
        }
    }
}
