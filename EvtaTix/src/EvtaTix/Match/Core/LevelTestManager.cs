using System.Collections;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Level testing in the level editor: an AI that plays the board through the same touches a
    /// player makes, and the level stats panel.
    /// </summary>
    public class LevelTestManager : SingletonGameObject<LevelTestManager>
    {
        [SerializeField] private bool _useAI;
        [SerializeField] private float _aiMoveDelay = 0.5f;
        [SerializeField] private GameObject _statsPanel;

        private AIPlayer _aiPlayer;
        private IEnumerator _aiMoveRoutine;

        public bool ShouldUseAI
        {
            get { return _useAI; }
            set { _useAI = value; }
        }

        public bool ShowStats
        {
            get { return _statsPanel != null && _statsPanel.activeSelf; }
            set
            {
                if (_statsPanel != null)
                {
                    _statsPanel.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Starts an AI for the current board's game mode; it plays a move each time the board
        /// waits for the player.
        /// </summary>
        public void CreateAIPlayer()
        {
            _aiPlayer = AIPlayer.Create(SingletonGameObject<BoardManager>.Instance.CurrentSession);
            Events.Instance.AddListener<BoardStateEvent>(OnBoardStateEvent);
        }

        /// <summary>
        /// Stops the AI and hides the stats.
        /// </summary>
        public void Reset()
        {
            Events.Instance.RemoveListener<BoardStateEvent>(OnBoardStateEvent);
            if (_aiMoveRoutine != null)
            {
                StopCoroutine(_aiMoveRoutine);
                _aiMoveRoutine = null;
            }
            _aiPlayer = null;
            ShowStats = false;
        }

        public override void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardStateEvent>(OnBoardStateEvent);
            base.OnDestroy();
        }

        private void OnBoardStateEvent(BoardStateEvent msg)
        {
            if (_aiPlayer != null && msg.Event == BoardStateEvent.StateEvent.STATE_CHANGED && msg.CurrentStateType == typeof(Matchable))
            {
                _aiMoveRoutine = PlayMove();
                StartCoroutine(_aiMoveRoutine);
            }
        }

        /// <summary>
        /// Taps the mover and then the piece it swaps with; when that makes no swap, tries a random
        /// move, a few times at most.
        /// </summary>
        private IEnumerator PlayMove()
        {
            for (int attempt = 0; attempt < 3; attempt++)
            {
                yield return new WaitForSeconds(_aiMoveDelay);

                BoardManager board = SingletonGameObject<BoardManager>.Instance;
                if (_aiPlayer == null || board == null || !board.IsBoardInState<Matchable>())
                {
                    yield break;
                }

                BoardMoveData move = attempt == 0 ? _aiPlayer.GetNextMove() : _aiPlayer.GetRandomMove();
                if (move == null || move.Movers.Count == 0)
                {
                    yield break;
                }

                // A combo swaps its two movers; a match moves the mover to the side it is given.
                BoardBaseObject mover = move.Movers[0];
                Gravity side = move.MoveSides[0];
                BoardBaseObject target = move.Movers.Count > 1 ? move.Movers[1] :
                    board.CurrentBoard.GetPiece(mover.Info.Row + GravityUtils.OffsetRow(side), mover.Info.Column + GravityUtils.OffsetCol(side));
                if (target == null)
                {
                    continue;
                }

                Tap(board.CurrentBoard, mover);
                Tap(board.CurrentBoard, target);
                yield return null;
            }
        }

        private static void Tap(Board board, BoardBaseObject piece)
        {
            Slot slot = board.GetSlot(piece.Info.Row, piece.Info.Column);
            Vector3 point = slot != null ? slot.transform.position : piece.transform.position;
            Events.Instance.Raise(new TouchEvent { TouchPoint = point, TouchState = TouchPhase.Began, TouchCount = 1 });
            Events.Instance.Raise(new TouchEvent { TouchPoint = point, TouchState = TouchPhase.Ended, TouchCount = 0 });
        }
    }
}
