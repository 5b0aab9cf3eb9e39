using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The state of one play of a level: moves, score and what is left of the objectives, for the
    /// whole level (TotalTargets) and for the board or scroll stage being played (CurrentTargets).
    /// It scores the MatchEvents, counts the CollectEvents of objective pieces and tells the HUD.
    /// </summary>
    public class BoardSessionManager
    {
        SingleLevelProfile _level;
        int _moves;
        int _currentNode;
        int _currentBoard;
        readonly List<KeyValuePair<Side, int>> _totalPaths = new List<KeyValuePair<Side, int>>();

        public bool LevelEditingEnabled { get; set; }

        public GameMode Mode { get; private set; }

        public GameBoardType CurrentBoardType { get; private set; }

        public ScrollingBoardType ScrollingType { get; private set; }

        public int LevelId { get; private set; }

        public int Difficulty { get; private set; }

        /// <summary>
        /// Moves left; every change is shown on the HUD.
        /// </summary>
        public int Moves
        {
            get { return _moves; }
            set
            {
                _moves = value;
                Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.UPDATE_MOVES, Moves = _moves });
            }
        }

        public int MovesMade { get; private set; }

        public int Score { get; private set; }

        public int CurrentOutOfMovesCount { get; set; }

        public Dictionary<string, int> TotalTargets { get; private set; }

        public Dictionary<string, int> CurrentTargets { get; private set; }

        public int TotalBoardCount { get; private set; }

        /// <summary>
        /// Every scroll of a scrolling board's path, in order.
        /// </summary>
        public IEnumerable<KeyValuePair<Side, int>> TotalPaths
        {
            get { return _totalPaths; }
        }

        /// <summary>
        /// Where the next scroll goes: the current path node's side, or the next board's side.
        /// </summary>
        public Side ScrollingDirection
        {
            get
            {
                if (CurrentBoardType == GameBoardType.MultipleBoards)
                {
                    return _level.NextBoardSide;
                }
                ObjectiveScrollingNode node = CurrentNode;
                return node != null ? node.ScrollingSide : Side.Null;
            }
        }

        public int ScrollingCount
        {
            get
            {
                ObjectiveScrollingNode node = CurrentNode;
                return node != null ? node.ScrollingCount : 0;
            }
        }

        /// <summary>
        /// How close collectibles may come to the edge before a collectible-following board scrolls.
        /// </summary>
        public int MaxOffsetFromBound
        {
            get { return _level.ScrollingPath != null ? _level.ScrollingPath.MaxDistanceFromBound : 0; }
        }

        /// <summary>
        /// Every objective of the level reached.
        /// </summary>
        public bool IsLevelSucceed
        {
            get { return TotalTargets.Count > 0 && TotalTargets.Values.All(count => count <= 0); }
        }

        /// <summary>
        /// Every objective of the current board or scroll stage reached.
        /// </summary>
        public bool AreCurrentTargetsMet
        {
            get { return CurrentTargets.Count > 0 && CurrentTargets.Values.All(count => count <= 0); }
        }

        public bool HasNextObjectives
        {
            get
            {
                ObjectiveScrollingNode node = CurrentNode;
                return CurrentBoardType == GameBoardType.ScrollingBoard && node != null && !node.IsEndNode &&
                       _currentNode < _level.ScrollingPath.ObjectivePaths.Count - 1;
            }
        }

        public bool HasNextBoard
        {
            get { return CurrentBoardType == GameBoardType.MultipleBoards && _currentBoard < TotalBoardCount - 1; }
        }

        /// <summary>
        /// Objective pieces still to be collected in the whole level.
        /// </summary>
        public int RemainingTargetCount
        {
            get { return TotalTargets.Values.Where(count => count > 0).Sum(); }
        }

        /// <summary>
        /// The most collectibles the current board may hold at once; no limit when the level sets
        /// none.
        /// </summary>
        public int CollectibleMaxAllowedOnBoard
        {
            get
            {
                BoardProfile board = _level.LevelBoards[Mathf.Min(_currentBoard, _level.LevelBoards.Count - 1)];
                int max = board.BoardObjectives != null ? board.BoardObjectives.CollectibleMaxAllowedOnBoard : 0;
                return max > 0 ? max : int.MaxValue;
            }
        }

        ObjectiveScrollingNode CurrentNode
        {
            get
            {
                if (_level == null || _level.ScrollingPath == null || _currentNode >= _level.ScrollingPath.ObjectivePaths.Count)
                {
                    return null;
                }
                return _level.ScrollingPath.ObjectivePaths[_currentNode];
            }
        }

        public void Init(SingleLevelProfile level)
        {
            _level = level;
            Mode = level.GameType;
            CurrentBoardType = level.BoardType;
            ScrollingType = level.ScrollingPath != null ? level.ScrollingPath.Type : ScrollingBoardType.ObjectiveTriggered;
            LevelId = level.LevelID;
            Difficulty = level.DifficultyID;
            _moves = level.Moves;
            MovesMade = 0;
            Score = 0;
            CurrentOutOfMovesCount = 0;
            _currentNode = 0;
            _currentBoard = 0;
            TotalBoardCount = level.LevelBoards.Count;
            TotalTargets = new Dictionary<string, int>(level.GetTotalTargets());

            _totalPaths.Clear();
            if (CurrentBoardType == GameBoardType.ScrollingBoard && level.ScrollingPath != null)
            {
                foreach (ObjectiveScrollingNode node in level.ScrollingPath.ObjectivePaths)
                {
                    if (node.IsEndNode)
                    {
                        break;
                    }
                    _totalPaths.Add(new KeyValuePair<Side, int>(node.ScrollingSide, node.ScrollingCount));
                }
            }
            LoadCurrentTargets();

            Events.Instance.AddListener<MatchEvent>(OnMatchEvent);
            Events.Instance.AddListener<CollectEvent>(OnCollectEvent);
        }

        /// <summary>
        /// BoardManager calls it each frame; nothing in a session goes by time.
        /// </summary>
        public void Update()
        {
        }

        public void OnDestroy()
        {
            Events.Instance.RemoveListener<MatchEvent>(OnMatchEvent);
            Events.Instance.RemoveListener<CollectEvent>(OnCollectEvent);
        }

        public void DecreaseMoves()
        {
            MovesMade++;
            Moves = _moves - 1;
        }

        /// <summary>
        /// Uses up the moves left without telling the HUD, which counts them down itself after a
        /// win.
        /// </summary>
        public void ResetMoves()
        {
            _moves = 0;
        }

        /// <summary>
        /// Moves to the objectives of the next node of the scrolling path.
        /// </summary>
        public void LoadNewObjectives()
        {
            _currentNode++;
            LoadCurrentTargets();
        }

        public void LoadNextBoard()
        {
            _currentBoard++;
            LoadCurrentTargets();
        }

        void LoadCurrentTargets()
        {
            LevelObjective objective = null;
            ObjectiveScrollingNode node = CurrentNode;
            if (CurrentBoardType == GameBoardType.ScrollingBoard && node != null && node.Objective != null)
            {
                objective = node.Objective;
            }
            else if (_currentBoard < _level.LevelBoards.Count)
            {
                objective = _level.LevelBoards[_currentBoard].BoardObjectives;
            }
            CurrentTargets = objective != null ? new Dictionary<string, int>(objective.Objectives) : new Dictionary<string, int>();
        }

        /// <summary>
        /// Score = points of the match kind x cascade multiplier x difficulty.
        /// </summary>
        void OnMatchEvent(MatchEvent msg)
        {
            int points;
            if (msg.EventType == null || !MatchEvent.Scores.TryGetValue(msg.EventType, out points))
            {
                return;
            }
            Score += points * msg.Multipler * Mathf.Max(1, Difficulty);
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.UPDATE_SCORE, Score = Score });
        }

        /// <summary>
        /// An objective piece left the board: it is counted, and flies to its HUD tile, which counts
        /// it down when it arrives.
        /// </summary>
        void OnCollectEvent(CollectEvent msg)
        {
            // Only the objectives of the board or scroll stage being played count.
            int left;
            if (msg.Name == null || !CurrentTargets.TryGetValue(msg.Name, out left) || left <= 0)
            {
                return;
            }
            CurrentTargets[msg.Name] = left - 1;
            if (TotalTargets.TryGetValue(msg.Name, out left) && left > 0)
            {
                TotalTargets[msg.Name] = left - 1;
            }

            BoardHUDUpdateEvent hudEvent = new BoardHUDUpdateEvent
            {
                Event = BoardHUDUpdateEvent.UpdateEvent.UPDATE_TARGET_COUNT,
                Name = msg.Name,
                Delay = msg.Delay,
                SpecialId = msg.SpecialId,
                OriginatedPosition = msg.Position
            };

            BoardManager board = BoardManager.Exists ? BoardManager.Instance : null;
            if (board == null || board.BoardHUD == null || board.BoardHUD.GetObjectiveItem(msg.Name) == null)
            {
                Events.Instance.Raise(hudEvent);
            }
            else if (Mode == GameMode.Collection)
            {
                board.InitCollectionTween(hudEvent);
            }
            else if (Mode == GameMode.FindBehindBoard && msg.SpecialId != null)
            {
                board.InitHiddenObjectTween(hudEvent);
            }
            else if (Mode == GameMode.ClearBehindBoard && msg.SpecialId != null)
            {
                board.InitBehindBoardPieceTween(hudEvent);
            }
            else
            {
                board.InitObjectiveTween(hudEvent);
            }
        }
    }
}
