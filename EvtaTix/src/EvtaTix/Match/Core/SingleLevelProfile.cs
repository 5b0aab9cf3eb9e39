using System.Collections.Generic;
using System.Linq;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One difficulty of a level: its boards, moves, game mode and, for scrolling boards, the path
    /// the visible area takes.
    /// </summary>
    public class SingleLevelProfile
    {
        List<BoardProfile> _levelBoards = new List<BoardProfile>();
        ScrollingBoardPaths _scrollingPath = new ScrollingBoardPaths();

        public int LevelID { get; set; }

        public int DifficultyID { get; set; }

        public int Moves { get; set; }

        public GameBoardType BoardType { get; set; }

        public GameMode GameType { get; set; }

        /// <summary>
        /// The first visible row and column of a scrolling board.
        /// </summary>
        public int MinVisibleRow { get; set; }

        public int MinVisibleColumn { get; set; }

        /// <summary>
        /// Where the next board of a multiple-board level lies.
        /// </summary>
        public Side NextBoardSide { get; set; }

        public ScrollingBoardPaths ScrollingPath
        {
            get { return _scrollingPath; }
            set { _scrollingPath = value; }
        }

        public List<BoardProfile> LevelBoards
        {
            get { return _levelBoards; }
            set { _levelBoards = value; }
        }

        /// <summary>
        /// The objectives of the whole level: the path nodes' of a scrolling board that has them,
        /// otherwise every board's, summed by key.
        /// </summary>
        public Dictionary<string, int> GetTotalTargets()
        {
            if (BoardType == GameBoardType.ScrollingBoard && ScrollingPath != null && ScrollingPath.ObjectivePaths.Count > 0)
            {
                return LevelObjective.MergeObjectives(ScrollingPath.ObjectivePaths.Where(node => node.Objective != null).Select(node => node.Objective).ToList());
            }
            return LevelObjective.MergeObjectives(LevelBoards.Where(board => board.BoardObjectives != null).Select(board => board.BoardObjectives).ToList());
        }
    }
}
