/*
 * Gathers the settled board's work on entry: the solver's matches are merged with the context's
 * pending matches, and collectibles resting on collectors are collected, all stored on the context
 * for Matching; reason only follows the flag begin sets.
 */
using System.Collections.Generic;
using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The board has settled after a move: new matches (a cascade, which raises the multiplier),
    /// pending special matches or collectibles on collectors go to Matching; otherwise Stable.
    /// </summary>
    public class Unstable : SKState<BoardManager>
    {
        bool _toMatching;

        public override void begin()
        {
            Board board = _context.CurrentBoard;
            MatchesInfo matches = MatchSolver.GetMatches(board);

            List<MatchInfo> pending = _context.PendingMatches;
            if (pending != null && pending.Count > 0)
            {
                if (matches == null)
                {
                    matches = new MatchesInfo();
                }
                foreach (MatchInfo match in pending)
                {
                    // A pending match whose origin piece is already destroyed is dropped rather
                    // than replayed.
                    if (!match.Origin.IsDestroyed)
                    {
                        matches.AddMatchInfo(match);
                    }
                }
                // Cleared here so the same pending matches are not merged again on a later settle.
                pending.Clear();
                // If every pending match was dropped and the solver found none, the empty set
                // becomes null so it does not count as a match.
                if (matches.AllMatchesInfo.Count == 0)
                {
                    matches = null;
                }
            }

            List<BoardBaseObject> collected = board.GetCollectiblesOnCollectors();
            _toMatching = matches != null || collected.Count > 0;
            if (matches != null)
            {
                _context.Multiplier++;
            }
            _context.CurrentMatches = matches;
            // Null rather than an empty list when nothing was collected.
            _context.CollectedPieces = collected.Count > 0 ? collected : null;
        }

        public override void reason()
        {
            if (_toMatching)
            {
                _machine.changeState<Matching>();
            }
            else
            {
                _machine.changeState<Stable>();
            }
        }

        public override void update(float deltaTime)
        {
        }
    }
}
