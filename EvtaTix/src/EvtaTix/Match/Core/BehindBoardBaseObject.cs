using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece under a slot (a jelly, or the glass over a hidden object). Each match of the piece
    /// above it removes a layer; without layers it leaves the board and counts for the objectives.
    /// </summary>
    public class BehindBoardBaseObject : MonoBehaviour
    {
        /// <summary>
        /// Content id (sprite and objective key); the level editor's clear-behind objective key for
        /// the jelly is JELLY_BLOCKER. Empty takes the id from the piece type.
        /// </summary>
        [SerializeField]
        protected string _contentID;

        Board _board;

        public BehindBoardPieceInfo Info { get; private set; }

        public string ContentID
        {
            get { return _contentID; }
        }

        public int CurrentLayer { get; private set; }

        public void Init(Board board, BehindBoardPieceInfo info)
        {
            _board = board;
            Info = info;
            CurrentLayer = info.Layer;
            if (string.IsNullOrEmpty(_contentID))
            {
                _contentID = info.Type == BoardPieceType.MLayeredBehindBoardBlocker ? "JELLY_BLOCKER" : BoardPieceUtilities.GetContentID(info.Type, BoardPieceColor.NoColor);
            }
            board.RegisterBehindBoardPiece(this);
        }

        public virtual void Matched(float delay)
        {
            if (CurrentLayer <= 0)
            {
                return;
            }

            CurrentLayer--;
            Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.LayerRemoval, Multipler = 1 });
            if (CurrentLayer > 0)
            {
                return;
            }

            Events.Instance.Raise(new CollectEvent
            {
                Name = ContentID,
                SpecialId = ContentID,
                Position = transform.position,
                Delay = delay
            });
            _board.RemoveBehindBoardPiece(this, delay);

            HiddenObject hidden = _board.GetHiddenObject(Info.Row, Info.Column);
            if (hidden != null)
            {
                hidden.CheckFound(delay);
            }
        }
    }
}
