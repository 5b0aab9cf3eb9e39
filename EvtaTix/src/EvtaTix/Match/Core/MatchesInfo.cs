using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// All the matches handled in one pass, with the pieces they match and the neighbouring pieces
    /// they affect.
    /// </summary>
    public class MatchesInfo
    {
        readonly List<MatchInfo> _allMatchesInfo = new List<MatchInfo>();
        readonly Dictionary<BoardBaseObject, List<MatchInfo>> _affectedMatchList = new Dictionary<BoardBaseObject, List<MatchInfo>>();

        public List<MatchInfo> AllMatchesInfo
        {
            get { return _allMatchesInfo; }
        }

        /// <summary>
        /// For each affected neighbour, the matches that touched it, in the order they were added.
        /// </summary>
        public Dictionary<BoardBaseObject, List<MatchInfo>> AffectedMatchList
        {
            get { return _affectedMatchList; }
        }

        /// <summary>
        /// Every matched piece, once.
        /// </summary>
        public IEnumerable<BoardBaseObject> MatchedPieces
        {
            get
            {
                List<BoardBaseObject> pieces = new List<BoardBaseObject>();
                foreach (MatchInfo match in _allMatchesInfo)
                {
                    foreach (BoardBaseObject piece in match.AllMatchedPieces)
                    {
                        if (!pieces.Contains(piece))
                        {
                            pieces.Add(piece);
                        }
                    }
                }
                return pieces;
            }
        }

        /// <summary>
        /// Every affected neighbour, once, leaving out pieces that are matched themselves.
        /// </summary>
        public IEnumerable<BoardBaseObject> AdjacentPieces
        {
            get
            {
                List<BoardBaseObject> matched = new List<BoardBaseObject>(MatchedPieces);
                List<BoardBaseObject> pieces = new List<BoardBaseObject>();
                foreach (BoardBaseObject piece in _affectedMatchList.Keys)
                {
                    if (!matched.Contains(piece))
                    {
                        pieces.Add(piece);
                    }
                }
                return pieces;
            }
        }

        public void AddMatchInfo(MatchInfo matchInfo)
        {
            _allMatchesInfo.Add(matchInfo);
            foreach (BoardBaseObject neighbor in matchInfo.AffectedAdjacentPieces)
            {
                List<MatchInfo> matches;
                if (!_affectedMatchList.TryGetValue(neighbor, out matches))
                {
                    matches = new List<MatchInfo>();
                    _affectedMatchList.Add(neighbor, matches);
                }
                matches.Add(matchInfo);
            }
        }
    }
}
