/*
 * Describes one board move as parallel lists, with each mover paired by index with the side it
 * moves toward, plus the pieces that receive the move. It is built from a match result, a
 * two-piece swap or ready-made lists. The first two call Init before adding, and only the match
 * path fills Receivers.
 */
namespace EvtaTix.Match.Core {
    using System.Collections.Generic;
    using UnityEngine;

    public class BoardMoveData {

        public System.Collections.Generic.List<BoardBaseObject> Movers;
        public System.Collections.Generic.List<Gravity> MoveSides;
        public System.Collections.Generic.List<BoardBaseObject> Receivers;
        public System.Collections.Generic.List<BoardBaseObject> AffectedNeighbors;
        public BonusInfo CreatedBonus;
        public bool BonusBroken;


        public BoardMoveData(MatchInfo matchInfo, Gravity moveDirection) {
            Init();
            Movers.Add(matchInfo.Origin);
            MoveSides.Add(moveDirection);

            foreach (var p in matchInfo.AllMatchedPieces) {
                // Any bonus among the matched pieces, the origin included, marks the bonus as
                // broken.
                if (p.Info.Type.IsBonusPiece())
                    this.BonusBroken = true;
                // The origin is already the mover, so it is kept out of Receivers.
                if (p == matchInfo.Origin) continue;
                Receivers.Add(p);
            }

            this.CreatedBonus = matchInfo.CreatedBonus;
            this.AffectedNeighbors = matchInfo.AffectedAdjacentPieces;
        }

        public BoardMoveData(BoardBaseObject pieceA, BoardBaseObject pieceB) {
            Init();
            Movers.Add(pieceA);
            Movers.Add(pieceB);

            // Example: A at row 2, column 3 and B at row 2, column 5 share a row, so A moves
            // Right; A in row 1 and B in row 4 gives Up.
            var moveASide = (pieceA.Info.Row == pieceB.Info.Row) ? (pieceA.Info.Column < pieceB.Info.Column) ? Gravity.Right : Gravity.Left : (pieceA.Info.Row < pieceB.Info.Row) ? Gravity.Up : Gravity.Down;
            var moveBSide = GravityUtils.OppositeSide(moveASide);
            MoveSides.Add(moveASide);
            MoveSides.Add(moveBSide);

            this.CreatedBonus = null;
            this.BonusBroken = true;
            this.AffectedNeighbors = null;
        }

        public BoardMoveData(List<BoardBaseObject> movers, List<Gravity> moveSides, List<BoardBaseObject> receivers) {

            // The inputs are copied, so later edits to the caller's lists do not change this move;
            // CreatedBonus stays null and BonusBroken false.
            Movers = new List<BoardBaseObject>(movers);
            MoveSides = new List<Gravity>(moveSides);
            Receivers = new List<BoardBaseObject>(receivers);
        }

        void Init() {
            Movers = new List<BoardBaseObject>();
            Receivers = new List<BoardBaseObject>();
            MoveSides = new List<Gravity>();
        }
    }
}
