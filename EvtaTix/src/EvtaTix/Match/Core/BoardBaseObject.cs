using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Base of every object that sits on the board: its piece info, what a match does to it, and
    /// its fall along the slots it is given as waypoints.
    /// </summary>
    public class BoardBaseObject : MonoBehaviour
    {
        /// <summary>
        /// Content id (sprite and objective key). A prefab may set it; otherwise it comes from the
        /// piece type and colour at Init.
        /// </summary>
        [SerializeField]
        protected string _contentID;

        string _prefabContentID;
        BoardPieceInfo _info;
        readonly Queue<Slot> _waypoints = new Queue<Slot>();

        public BoardPieceInfo Info
        {
            get { return _info; }
        }

        public string ContentID
        {
            get { return _contentID; }
        }

        public Board GameBoard { get; private set; }

        /// <summary>
        /// A caged piece cannot be moved; a match on it breaks the cage instead.
        /// </summary>
        public bool IsCaged { get; set; }

        /// <summary>
        /// Set once the piece has been taken off the board; its object may still be shown for a
        /// while.
        /// </summary>
        public bool IsDestroyed { get; internal set; }

        /// <summary>
        /// Falling to a slot or moved by a tween.
        /// </summary>
        public bool IsMoving
        {
            get { return _waypoints.Count > 0 || LeanTween.isTweening(gameObject); }
        }

        /// <summary>
        /// Copies the info and registers the piece on the board at info.Row, info.Column, unless it
        /// is a placeholder that only shows a piece.
        /// </summary>
        public virtual void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            if (_prefabContentID == null)
            {
                _prefabContentID = _contentID ?? string.Empty;
            }

            GameBoard = board;
            _info = new BoardPieceInfo(info);
            _contentID = _prefabContentID.Length > 0 ? _prefabContentID : BoardPieceUtilities.GetContentID(_info.Type, _info.Color);
            IsCaged = false;
            IsDestroyed = false;
            _waypoints.Clear();

            if (!placeholder)
            {
                board.RegisterPiece(this);
            }
        }

        /// <summary>
        /// A match on the piece (isAjacentMatch: a match next to it). A caged piece loses its cage, a
        /// layered piece a layer; otherwise the piece counts for the objectives, clears what lies
        /// under it, sets off its bonus and leaves the board, shown until visualDelay has passed.
        /// Matching a piece that is already gone does nothing.
        /// </summary>
        public virtual void Matched(bool isAjacentMatch = false, float visualDelay = 0)
        {
            if (IsDestroyed)
            {
                return;
            }

            if (IsCaged)
            {
                MatchAbovePiece(visualDelay);
                return;
            }

            if (Info.Layer > 1)
            {
                Info.Layer--;
                Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.LayerRemoval, Multipler = 1 });
                return;
            }

            IsDestroyed = true;
            MatchBehindPiece(visualDelay);
            RaiseCollectionEvent(visualDelay);
            if (Info.Type.IsBonusPiece())
            {
                TriggerBonus(visualDelay);
            }
            GameBoard.DestroyPiece(this, visualDelay);
        }

        /// <summary>
        /// A match of that colour next to the piece; pieces that do not care about colour take a
        /// plain adjacent hit.
        /// </summary>
        public virtual void Matched(BoardPieceColor color)
        {
            Matched(true);
        }

        /// <summary>
        /// Whether the piece makes a line with origin: both matchable and of the same regular
        /// colour (a dual-colour piece also by its second colour). Caged pieces still match.
        /// </summary>
        public bool IsMatched(BoardBaseObject origin)
        {
            if (origin == null || IsDestroyed || origin.IsDestroyed || !Info.IsMatchable || !origin.Info.IsMatchable)
            {
                return false;
            }

            BoardPieceColor color = origin.Info.Color;
            if (!BoardPieceUtilities.IsRegularColor(color))
            {
                return false;
            }
            return Info.Color == color || (Info.Type == BoardPieceType.DualColorMovable && Info.SecondaryColor == color);
        }

        /// <summary>
        /// Called at the end of each turn; true when the piece did something that needs time to be
        /// shown.
        /// </summary>
        public virtual bool OnPostTurn()
        {
            return false;
        }

        /// <summary>
        /// Queues a slot for the piece to move to; it moves there and becomes the slot's child.
        /// </summary>
        public void AddWaypoint(Slot slot)
        {
            _waypoints.Enqueue(slot);
        }

        /// <summary>
        /// Scores the piece taken by a match: a blocker counts as one, anything else as a destroyed
        /// piece, times the board's cascade multiplier.
        /// </summary>
        public void RaiseMatchEvent(bool isAdjacentMatch)
        {
            bool isBlocker = (int)Info.Type >= (int)BoardPieceType.MultiLayeredBlocker && Info.Type != BoardPieceType.Collectible;
            int multiplier = BoardManager.Exists ? Mathf.Max(1, BoardManager.Instance.Multiplier) : 1;
            Events.Instance.Raise(new MatchEvent
            {
                EventType = isBlocker ? MatchEvent.Type.RegularBlocker : MatchEvent.Type.Destroy,
                Multipler = multiplier
            });
        }

        /// <summary>
        /// Tells the session that a piece with this content id left the board here; the session
        /// counts it if it is an objective.
        /// </summary>
        protected void RaiseCollectionEvent(float delay)
        {
            Events.Instance.Raise(new CollectEvent
            {
                Name = ContentID,
                Position = transform.position,
                Delay = delay
            });
        }

        /// <summary>
        /// Hits what lies over the piece (a cage).
        /// </summary>
        protected void MatchAbovePiece(float delay)
        {
            AboveBoardBaseObject above = GameBoard.GetAboveBoardPiece(Info.Row, Info.Column);
            if (above != null)
            {
                above.Matched(delay);
            }
            else
            {
                IsCaged = false;
            }
        }

        protected void MatchBehindPiece(float delay)
        {
            BehindBoardBaseObject behind = GameBoard.GetBehindBoardPiece(Info.Row, Info.Column);
            if (behind != null)
            {
                behind.Matched(delay);
            }
        }

        /// <summary>
        /// What a bonus piece clears: a row (HMatchFour), a column (VMatchFour), the eight pieces
        /// around it (MatchL, MatchT), every piece of one colour (MatchFive), or the most common
        /// colour and the pieces around it (MatchSix). Farther pieces go a little later.
        /// </summary>
        protected virtual void TriggerBonus(float visualDelay)
        {
            List<BoardBaseObject> targets = new List<BoardBaseObject>();
            VisibleArea area = GameBoard.CurrentVisibleArea;
            switch (Info.Type)
            {
                case BoardPieceType.HMatchFour:
                    targets.AddRange(GameBoard.GetPiecesInArea(Info.Row, Info.Row, area.MinColumn, area.MaxColumn));
                    break;
                case BoardPieceType.VMatchFour:
                    targets.AddRange(GameBoard.GetPiecesInArea(area.MinRow, area.MaxRow, Info.Column, Info.Column));
                    break;
                case BoardPieceType.MatchL:
                case BoardPieceType.MatchT:
                    targets.AddRange(GameBoard.GetPiecesInArea(Info.Row - 1, Info.Row + 1, Info.Column - 1, Info.Column + 1));
                    break;
                case BoardPieceType.MatchFive:
                    targets.AddRange(GameBoard.GetVisiblePiecesOfColor(GameBoard.GetRandomVisibleColor()));
                    break;
                case BoardPieceType.MatchSix:
                    targets.AddRange(GameBoard.GetVisiblePiecesOfColor(GameBoard.GetMostCommonVisibleColor()));
                    targets.AddRange(GameBoard.GetPiecesInArea(Info.Row - 1, Info.Row + 1, Info.Column - 1, Info.Column + 1));
                    break;
            }
            HitPieces(targets, visualDelay);
        }

        /// <summary>
        /// Matches each piece a bonus reaches, after a delay that grows with its distance; its slot
        /// stays locked until then so nothing falls in early.
        /// </summary>
        protected void HitPieces(IEnumerable<BoardBaseObject> targets, float visualDelay)
        {
            List<BoardBaseObject> hit = new List<BoardBaseObject>();
            foreach (BoardBaseObject piece in targets)
            {
                if (piece == null || piece == this || piece.IsDestroyed || hit.Contains(piece) ||
                    !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type))
                {
                    continue;
                }
                hit.Add(piece);

                int distance = Mathf.Max(Mathf.Abs(piece.Info.Row - Info.Row), Mathf.Abs(piece.Info.Column - Info.Column));
                float delay = visualDelay + distance * BonusHitDelayPerSlot;
                Slot slot = GameBoard.GetSlot(piece.Info.Row, piece.Info.Column);
                if (slot != null)
                {
                    slot.LockSlot(delay);
                }
                piece.RaiseMatchEvent(false);
                piece.Matched(false, delay);
            }
        }

        const float BonusHitDelayPerSlot = 0.05f;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
            _waypoints.Clear();
        }

        void Update()
        {
            if (_waypoints.Count == 0)
            {
                return;
            }

            Slot target = _waypoints.Peek();
            if (target == null)
            {
                _waypoints.Dequeue();
                return;
            }

            float step = Constants.Constants.SlotWidth / Constants.Constants.MoveDuration * Time.deltaTime;
            Vector3 position = Vector3.MoveTowards(transform.position, target.transform.position, step);
            transform.position = position;
            if (position == target.transform.position)
            {
                transform.SetParent(target.transform, true);
                _waypoints.Dequeue();
            }
        }
    }
}
