/*
 * Tracks the layers of a piece over a slot: Init registers it with the board, each Matched call
 * removes one layer and raises a layer-removal event, and removing the last layer calls OnRemoved
 * and then has the board remove it.
 */
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece over a slot; each hit removes a layer and it leaves the board without layers.
    /// </summary>
    public class AboveBoardBaseObject : MonoBehaviour
    {
        protected Board _board;

        public AboveBoardPieceInfo Info { get; private set; }

        public int CurrentLayer { get; private set; }

        public void Init(Board board, AboveBoardPieceInfo info)
        {
            _board = board;
            Info = info;
            // A layer of zero or less still starts at one, so the first hit removes the piece;
            // Layer 3 takes three hits.
            CurrentLayer = Mathf.Max(1, info.Layer);
            board.RegisterAbovePiece(this);
        }

        public virtual void Matched(float delay)
        {
            // Hits after the last layer is gone do nothing, so the piece is never removed twice.
            if (CurrentLayer <= 0)
            {
                return;
            }

            CurrentLayer--;
            Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.LayerRemoval, Multipler = 1 });
            if (CurrentLayer == 0)
            {
                OnRemoved();
                _board.RemoveAbovePiece(this, delay);
            }
        }

        protected virtual void OnRemoved()
        {
        }
    }
}
