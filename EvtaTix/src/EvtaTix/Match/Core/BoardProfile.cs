using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The layout of one board of a level. The grids are indexed [row, column], row 0 at the bottom;
    /// a null slot is a hole in the board and a null entry in the other grids means nothing there.
    /// </summary>
    public class BoardProfile
    {
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        /// <summary>
        /// Relative weight of each colour when a random colour is rolled; none gives every regular
        /// colour the same weight.
        /// </summary>
        public Dictionary<BoardPieceColor, float> ColorWeights { get; set; }

        /// <summary>
        /// Pieces the spawners create first, in order, before any random piece.
        /// </summary>
        public List<BoardPieceInfo> SpawnQueue { get; set; }

        /// <summary>
        /// Percent chance, per spawned piece, of creating each of these pieces instead of a gem.
        /// </summary>
        public List<KeyValuePair<BoardPieceInfo, float>> PresetPieceSpawnPercentage { get; set; }

        public SlotInfo[,] Slots { get; set; }

        public BoardPieceInfo[,] BoardPieces { get; set; }

        public SpawnerInfo[,] Spawners { get; set; }

        public BehindBoardPieceInfo[,] BehindBoardPieces { get; set; }

        public AboveBoardPieceInfo[,] AboveBoardPieces { get; set; }

        public CollectorInfo[,] Collectors { get; set; }

        public HiddenObjectInfo[,] HiddenObjects { get; set; }

        public List<PortalInfo> Portals { get; set; }

        public List<ConveyorInfo> ConveyorBelts { get; set; }

        public LevelObjective BoardObjectives { get; set; }

        /// <summary>
        /// A board of r by c plain slots filled with random gems, with a spawner on every slot of the
        /// top row.
        /// </summary>
        public static BoardProfile GenerateNewBoard(int r, int c)
        {
            BoardProfile board = new BoardProfile();
            board.RowCount = r;
            board.ColumnCount = c;
            board.Slots = new SlotInfo[r, c];
            board.BoardPieces = new BoardPieceInfo[r, c];
            board.Spawners = new SpawnerInfo[r, c];
            for (int row = 0; row < r; row++)
            {
                for (int col = 0; col < c; col++)
                {
                    board.Slots[row, col] = new SlotInfo(row, col);
                    board.BoardPieces[row, col] = new BoardPieceInfo(row, col, 1, BoardPieceType.Gem, BoardPieceColor.NoColor, true, true);
                }
            }
            for (int col = 0; col < c; col++)
            {
                board.Spawners[r - 1, col] = new SpawnerInfo(r - 1, col);
            }
            board.FillMissing();
            return board;
        }

        /// <summary>
        /// Row and Column are not saved with the infos, so they are taken from the grid index here;
        /// missing grids and lists become empty ones.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            FillMissing();
        }

        void FillMissing()
        {
            if (Slots == null)
            {
                Slots = new SlotInfo[RowCount, ColumnCount];
            }
            if (BoardPieces == null)
            {
                BoardPieces = new BoardPieceInfo[RowCount, ColumnCount];
            }
            if (Spawners == null)
            {
                Spawners = new SpawnerInfo[RowCount, ColumnCount];
            }
            if (BehindBoardPieces == null)
            {
                BehindBoardPieces = new BehindBoardPieceInfo[RowCount, ColumnCount];
            }
            if (Collectors == null)
            {
                Collectors = new CollectorInfo[0, 0];
            }
            if (HiddenObjects == null)
            {
                HiddenObjects = new HiddenObjectInfo[0, 0];
            }
            if (SpawnQueue == null)
            {
                SpawnQueue = new List<BoardPieceInfo>();
            }
            if (Portals == null)
            {
                Portals = new List<PortalInfo>();
            }
            if (ConveyorBelts == null)
            {
                ConveyorBelts = new List<ConveyorInfo>();
            }
            if (BoardObjectives == null)
            {
                BoardObjectives = new LevelObjective();
            }

            SetPositions(Slots);
            SetPositions(BoardPieces);
            SetPositions(Spawners);
            SetPositions(BehindBoardPieces);
            SetPositions(AboveBoardPieces);
            SetPositions(Collectors);
            SetPositions(HiddenObjects);
        }

        static void SetPositions(ObjectInfo[,] grid)
        {
            if (grid == null)
            {
                return;
            }
            for (int r = 0; r < grid.GetLength(0); r++)
            {
                for (int c = 0; c < grid.GetLength(1); c++)
                {
                    if (grid[r, c] != null)
                    {
                        grid[r, c].Row = r;
                        grid[r, c].Column = c;
                    }
                }
            }
        }
    }
}
