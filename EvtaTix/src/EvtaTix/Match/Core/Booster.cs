using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A booster the player uses on the board: it takes TargetCount tapped pieces and acts on
    /// them.
    /// </summary>
    public abstract class Booster
    {
        const float HitDelayPerSlot = 0.05f;

        public abstract BoosterType Type { get; }

        /// <summary>
        /// How many pieces the player taps for it.
        /// </summary>
        public virtual int TargetCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Acts on the tapped pieces and calls onComplete when the board may go on; false, with
        /// nothing done, when the pieces cannot take the booster.
        /// </summary>
        public virtual bool Execute(BoardManager boardManager, List<BoardBaseObject> targets, Action onComplete)
        {
            if (targets.Count == 0 || targets[0] == null)
            {
                return false;
            }

            List<BoardBaseObject> pieces = PiecesHit(boardManager.CurrentBoard, targets[0]);
            if (pieces.Count == 0)
            {
                return false;
            }
            HitPieces(boardManager.CurrentBoard, targets[0], pieces);
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }

        /// <summary>
        /// The pieces a breaker booster clears from the tapped piece.
        /// </summary>
        protected virtual List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            return new List<BoardBaseObject>();
        }

        /// <summary>
        /// Matches each piece, later the farther it is from the tapped one; their slots stay locked
        /// until then.
        /// </summary>
        protected static void HitPieces(Board board, BoardBaseObject origin, IEnumerable<BoardBaseObject> pieces)
        {
            int row = origin.Info.Row;
            int column = origin.Info.Column;
            foreach (BoardBaseObject piece in new List<BoardBaseObject>(pieces))
            {
                if (piece == null || piece.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type))
                {
                    continue;
                }
                int distance = Mathf.Max(Mathf.Abs(piece.Info.Row - row), Mathf.Abs(piece.Info.Column - column));
                float delay = distance * HitDelayPerSlot;
                Slot slot = board.GetSlot(piece.Info.Row, piece.Info.Column);
                if (slot != null)
                {
                    slot.LockSlot(delay);
                }
                piece.RaiseMatchEvent(false);
                piece.Matched(false, delay);
            }
        }
    }
}
