/*
 * Resolves the matches and collectibles left on the BoardManager context. On entry it raises a
 * score event for each ordinary match, marks matched and adjacent pieces, creates bonuses and
 * pending pieces, and triggers each collected piece. It then hands the per-match score totals to
 * the context. While active, it adds the score of each MatchEvent to whichever match is being
 * processed. Once the board has stayed idle for longer than the settle duration, it moves to
 * Unstable.
 */
using EvtaTix.Constants;
using EvtaTix.Match.Core;
using Prime31.StateKit;
using System.Collections.Generic;

namespace EvtaTix.Match.Core {
    public class Matching : SKState<BoardManager> {

        private Board _board;
        private float _pauseTimer;
        /// <summary>
        /// Shared with the context; null means there is nothing to resolve.
        /// </summary>
        private MatchesInfo _existingMatches;
        private List<BoardBaseObject> _existingCollectibles;
        private Dictionary<MatchInfo, int> _matchTotalScores;
        /// <summary>
        /// The match that incoming MatchEvent scores are credited to; it is set before each event
        /// or Matched call that may raise scores.
        /// </summary>
        private MatchInfo _currentMatch;
        private int _unfilledSlotsCount;

        public override void begin() {
            Events.Instance.Raise(new BoardStateEvent {
                Event = BoardStateEvent.StateEvent.STATE_BEGIN,
                CurrentStateType = GetType()
            });
            _pauseTimer = 0;
            _board = _context.CurrentBoard;
            _existingMatches = _context.CurrentMatches;
            _existingCollectibles = _context.CollectedPieces;
            _currentMatch = null;
            _matchTotalScores = new Dictionary<MatchInfo, int>();
            _unfilledSlotsCount = _board.GetEmptySlotsCount();
            // This is registered before handling so that scores raised while pieces are matched
            // reach the totals.
            Events.Instance.AddListener<MatchEvent> (OnReceiveScores);
            if (_existingMatches != null) {
                HandleMatches();
            }
            if (_existingCollectibles != null) {
                if(_existingCollectibles.Count > 0) {
                    foreach (var piece in _existingCollectibles) {
                        var collectible = piece as Collectible;
                        collectible.Collected();
                    }
                }
            }
            // This runs after all handling so the totals include every score gathered above.
            _context.ShowTotalScoreEffects(_matchTotalScores);
        }

        public override void reason() {
            if (_pauseTimer > EvtaTix.Constants.Constants.BoardSettleWaitingDuration) {
                _machine.changeState<Unstable>();
            }
        }

        public override void update(float deltaTime) {
            // Time only builds up while UpdateBoard returns false and nothing moves; any activity
            // resets it. For example, three idle 0.1 s frames followed by a moving piece bring it
            // back to 0.
            if (!_board.UpdateBoard(_unfilledSlotsCount) && !_board.CheckAnyPieceMoving()) {
                _pauseTimer += deltaTime;
            } else {
                _pauseTimer = 0f;
            }
        }

        /// <summary>
        /// Clearing the context fields stops a later entry into this state from resolving the same
        /// matches or collectibles again.
        /// </summary>
        public override void end() {
            _context.CurrentMatches = null;
            _context.CollectedPieces = null;
            _context.CurrentBoard.ClearSlotVisitorsQueue();
            Events.Instance.RemoveListener<MatchEvent>(OnReceiveScores);
        }

        /// <summary>
        /// Scores arriving with no current match are dropped. Otherwise each event adds its table
        /// score times its multiplier; for example, a score of 50 with multiplier 2 adds 100.
        /// </summary>
        void OnReceiveScores (MatchEvent msg) {
            if (_currentMatch == null) {
                return;
            }
            if (!_matchTotalScores.ContainsKey (_currentMatch)) {
                _matchTotalScores.Add (_currentMatch, 0);
            }
            _matchTotalScores [_currentMatch] += MatchEvent.Scores[msg.EventType] * msg.Multipler;
        }

        void RaiseTotalMatchEvents () {
            foreach (var piece in _existingMatches.MatchedPieces) {
                piece.RaiseMatchEvent (false);
            }
            foreach (var matchInfo in _existingMatches.AllMatchesInfo) {
                // Combo and special matches get no summary score event here.
                if (matchInfo.IsComboMatch || matchInfo.IsSpecialMatch) {
                    continue;
                }

                // The match is set before raising, so the listener credits this event's score to
                // it.
                _currentMatch = matchInfo;
                // Destroy stays as the event type when the bonus type is none of those listed
                // below.
                var eventType = MatchEvent.Type.Destroy;
                if (matchInfo.CreatedBonus == null) {
                    eventType = MatchEvent.Type.Match3;
                } else {
                    switch (matchInfo.CreatedBonus.BonusType) {
                        case BoardPieceType.HMatchFour:
                        case BoardPieceType.VMatchFour:
                            eventType = MatchEvent.Type.Match4;
                            break;
                        case BoardPieceType.MatchL:
                            eventType = MatchEvent.Type.MatchL;
                            break;
                        case BoardPieceType.MatchT:
                            eventType = MatchEvent.Type.MatchT;
                            break;
                        case BoardPieceType.MatchFive:
                            eventType = MatchEvent.Type.Match5;
                            break;
                        case BoardPieceType.MatchSix:
                            eventType = MatchEvent.Type.Match6;
                            break;
                    }
                }
                Events.Instance.Raise (new MatchEvent { EventType = eventType, Multipler = _context.Multiplier });
            }
        }

        void HandleMatches() {
            RaiseTotalMatchEvents ();
            // This second pass covers every match, including combos and specials, and sets the
            // current match before its pieces are matched.
            foreach(var matchInfo in _existingMatches.AllMatchesInfo) {
                _currentMatch = matchInfo;
                foreach (BoardBaseObject match in matchInfo.AllMatchedPieces) {
                    match.Matched(false);
                }
                if (matchInfo.CreatedBonus != null) {
                    _context.CreateBonus (matchInfo.CreatedBonus, matchInfo.AllMatchedPieces);
                }
            }
            foreach (var piece in _existingMatches.AdjacentPieces) {
                if(!BoardPieceUtilities.IsAffectedByAdjcentMatch(piece.Info.Type)) {
                    continue;
                }
                // Scores from an adjacent piece are credited to the first match that affects it.
                _currentMatch = _existingMatches.AffectedMatchList[piece][0];
                if(BoardPieceUtilities.IsAffectedByColorAdjcentMatch(piece.Info.Type)) {
                    // Colour-affected pieces are hit once for each affecting match, using that
                    // match's origin colour.
                    foreach (var adjacentInfo in _existingMatches.AffectedMatchList[piece]) {
                        piece.Matched (adjacentInfo.Origin.Info.Color);
                    }
                } else {
                    piece.Matched (true);
                }
            }

            // Pending pieces are created only after every match and adjacent piece has been
            // handled.
            _context.CreatePendingPieces ();
        }

    }
}
