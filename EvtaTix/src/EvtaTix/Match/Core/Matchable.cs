/*
 * Turns touches on the board into the next move while this state is active. begin subscribes to
 * touch, booster and sequence events, clears the selection and starts the move check and hints,
 * and end undoes all of this. The handlers only record the chosen pieces in SwappingObject1 and
 * SwappingObject2 on the context and raise a flag. reason, run by the state machine, reads that
 * flag and switches to Boosting or Swapping. Sequence events set a block flag and restriction
 * bounds, which every tap and drag checks.
 */
using System.Collections.Generic;
using Prime31.StateKit;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Waits for the player: a tap or a drag on two neighbouring pieces swaps them (Swapping); with
    /// a booster selected, the tapped piece(s) get the booster (Boosting). Hints show after a
    /// while. Sequence items may block the input or keep it inside some bounds.
    /// </summary>
    public class Matchable : SKState<BoardManager>
    {
        /// <summary>
        /// How far, in world units on either axis, a touch must move from where it began before the
        /// drag picks a direction.
        /// </summary>
        const float DragThreshold = 0.5f;

        /// <summary>
        /// Set by the touch handlers and read by reason. Once either is set, OnTouch ignores
        /// further touches, so the chosen pieces cannot change before the state switches.
        /// </summary>
        bool _goSwapping;
        bool _goBoosting;
        /// <summary>
        /// begin does not reset these, so a block or restriction from a sequence item stays in
        /// force on later visits to this state until the matching unblock or unrestrict event
        /// arrives.
        /// </summary>
        bool _inputBlocked;
        bool _restricted;
        Bounds _restrictedBounds;
        Vector3 _touchStart;
        bool _dragging;
        /// <summary>
        /// The pieces tapped while a booster is selected, each held once, until the booster's
        /// TargetCount is reached.
        /// </summary>
        readonly List<BoardBaseObject> _boosterTargets = new List<BoardBaseObject>();

        public override void begin()
        {
            _goSwapping = false;
            _goBoosting = false;
            _dragging = false;
            _boosterTargets.Clear();
            _context.Multiplier = 1;
            _context.SwappingObject1 = null;
            _context.SwappingObject2 = null;

            Events.Instance.AddListener<TouchEvent>(OnTouch);
            Events.Instance.AddListener<BoosterUIEvent>(OnBoosterSelected);
            Events.Instance.AddListener<SequenceEvent>(OnSequenceEvent);

            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.ENABLE_BOOSTER_BUTTONS });
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.ENABLE_PAUSE_BUTTON });
            // The move check and the hints run only while this state is active; end stops both.
            _context.StartCheckingForMoves();
            _context.StartHintGravity();
        }

        /// <summary>
        /// Boosting is checked before swapping.
        /// </summary>
        public override void reason()
        {
            if (_goBoosting)
            {
                _machine.changeState<Boosting>();
            }
            else if (_goSwapping)
            {
                _machine.changeState<Swapping>();
            }
        }

        public override void update(float deltaTime)
        {
        }

        public override void end()
        {
            Events.Instance.RemoveListener<TouchEvent>(OnTouch);
            Events.Instance.RemoveListener<BoosterUIEvent>(OnBoosterSelected);
            Events.Instance.RemoveListener<SequenceEvent>(OnSequenceEvent);
            _context.StopCheckingForMoves();
            _context.StopHintGravity();
            // Only the booster buttons are disabled here; the pause button enabled in begin is
            // left as it is.
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });
        }

        void OnTouch(TouchEvent msg)
        {
            if (_inputBlocked || _goSwapping || _goBoosting)
            {
                return;
            }

            switch (msg.TouchState)
            {
                case TouchPhase.Began:
                    OnTouchBegan(msg.TouchPoint);
                    break;
                case TouchPhase.Moved:
                    OnTouchMoved(msg.TouchPoint);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // Lifting the finger ends the drag but keeps the first piece selected, so a
                    // later tap on a neighbour can still swap them.
                    _dragging = false;
                    break;
            }
        }

        void OnTouchBegan(Vector3 point)
        {
            BoardBaseObject piece = PieceAt(point);
            if (piece == null)
            {
                return;
            }

            // While a booster is selected, taps collect targets instead of selecting a piece. With
            // TargetCount 2, tapping A, then A again (ignored), then B sets A and B as the
            // swapping objects. With TargetCount 1, the first tap starts Boosting with
            // SwappingObject2 null.
            if (_context.CurrentBooster != null)
            {
                if (!_boosterTargets.Contains(piece))
                {
                    _boosterTargets.Add(piece);
                }
                if (_boosterTargets.Count >= _context.CurrentBooster.TargetCount)
                {
                    _context.SwappingObject1 = _boosterTargets[0].gameObject;
                    _context.SwappingObject2 = _boosterTargets.Count > 1 ? _boosterTargets[1].gameObject : null;
                    _goBoosting = true;
                }
                return;
            }

            GameObject selected = _context.SwappingObject1;
            BoardBaseObject selectedPiece = selected != null ? selected.GetComponent<BoardBaseObject>() : null;
            // A tap on a neighbour of the selected piece swaps the two. Tapping the same piece or
            // a non-neighbour, or tapping when the selected piece is destroyed, falls through and
            // selects the tapped piece instead.
            if (selectedPiece != null && selectedPiece != piece && !selectedPiece.IsDestroyed &&
                MatchSolver.AreVerticalOrHorizontalNeighbors(selectedPiece, piece))
            {
                _context.SwappingObject2 = piece.gameObject;
                _goSwapping = true;
                return;
            }

            _context.SwappingObject1 = piece.gameObject;
            _touchStart = point;
            _dragging = true;
            Events.Instance.Raise(new BoardStateEvent
            {
                Event = BoardStateEvent.StateEvent.FIRST_BOARD_PIECE_SELECTED,
                CurrentStateType = GetType()
            });
        }

        /// <summary>
        /// Dragging a selected piece half a slot towards a neighbour swaps them.
        /// </summary>
        void OnTouchMoved(Vector3 point)
        {
            if (!_dragging || _context.SwappingObject1 == null || _context.CurrentBooster != null)
            {
                return;
            }

            Vector3 delta = point - _touchStart;
            // The drag waits until one axis reaches the threshold. For example, a delta of (0.3,
            // -0.6) passes, because 0.6 is at least 0.5.
            if (Mathf.Abs(delta.x) < DragThreshold && Mathf.Abs(delta.y) < DragThreshold)
            {
                return;
            }

            Side side;
            // The larger axis decides the side, and a tie goes to the vertical. The delta (0.3,
            // -0.6) gives Bottom.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                side = delta.x > 0 ? Side.Right : Side.Left;
            }
            else
            {
                side = delta.y > 0 ? Side.Top : Side.Bottom;
            }

            BoardBaseObject selected = _context.SwappingObject1.GetComponent<BoardBaseObject>();
            BoardBaseObject neighbor = selected != null ? _context.CurrentBoard.GetPiece(selected, side) : null;
            // The drag is cleared even when there is no playable neighbour, so one gesture tries
            // at most one swap. Only a new Began starts another drag.
            _dragging = false;
            if (neighbor != null && IsPlayable(neighbor.Info.Row, neighbor.Info.Column))
            {
                _context.SwappingObject2 = neighbor.gameObject;
                _goSwapping = true;
            }
        }

        /// <summary>
        /// The visible piece whose slot is under the point.
        /// </summary>
        BoardBaseObject PieceAt(Vector3 point)
        {
            // Scans the visible area for a slot whose square hit box, one SlotWidth wide and
            // centred on the slot, holds the point. The first hit decides: if that slot lies
            // outside the restriction, the result is null, and no other slot is tried.
            Board board = _context.CurrentBoard;
            VisibleArea area = board.CurrentVisibleArea;
            float half = Constants.Constants.SlotWidth / 2f;
            for (int r = area.MinRow; r <= area.MaxRow; r++)
            {
                for (int c = area.MinColumn; c <= area.MaxColumn; c++)
                {
                    Slot slot = board.GetSlot(r, c);
                    if (slot == null || slot.Info.Invisible)
                    {
                        continue;
                    }
                    Vector3 position = slot.transform.position;
                    if (Mathf.Abs(point.x - position.x) <= half && Mathf.Abs(point.y - position.y) <= half)
                    {
                        return IsPlayable(r, c) ? board.GetPiece(r, c) : null;
                    }
                }
            }
            return null;
        }

        bool IsPlayable(int row, int column)
        {
            if (!_restricted)
            {
                return true;
            }
            Slot slot = _context.CurrentBoard.GetSlot(row, column);
            // The slot centre takes the z of the bounds' centre, so only x and y decide.
            return slot != null && _restrictedBounds.Contains(new Vector3(slot.transform.position.x, slot.transform.position.y, _restrictedBounds.center.z));
        }

        void OnBoosterSelected(BoosterUIEvent msg)
        {
            if (msg.Event != BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_SELECTED)
            {
                return;
            }
            // Selecting or deselecting a booster drops the selected piece and any collected
            // targets.
            _context.CurrentBooster = msg.Enabled ? msg.SelectedBooster : null;
            _context.SwappingObject1 = null;
            _boosterTargets.Clear();
        }

        void OnSequenceEvent(SequenceEvent msg)
        {
            switch (msg.Event)
            {
                case SequenceEvent.EventType.SEQUENCE_ITEM_BLOCK_INPUT:
                    _inputBlocked = true;
                    break;
                case SequenceEvent.EventType.SEQUENCE_ITEM_UNBLOCK_INPUT:
                    _inputBlocked = false;
                    break;
                case SequenceEvent.EventType.SEQUENCE_ITEM_RESTRICT_BOARD_INPUT:
                    _restricted = true;
                    _restrictedBounds = msg.RestrictedBounds;
                    break;
                case SequenceEvent.EventType.SEQUENCE_ITEM_UNRESTRICT_BOARD_INPUT:
                    _restricted = false;
                    break;
            }
        }
    }
}
