/*
 * Board keeps one grid per kind of board object, each indexed [row, column]: slots, pieces,
 * spawners, behind and above pieces, collectors and hidden objects, plus a list of conveyors.
 * Objects enter through the Register methods, and every query checks bounds first. UpdateBoard
 * runs one step of falling. It recomputes which slots are reachable, then walks the lazily built
 * SlotsOrder groups from the end of each gravity chain backwards, letting each open slot take a
 * piece from its feeder, from a portal inlet or from its spawner. Moves record a waypoint on the
 * piece and add the piece to the slot's Visitors, which ClearSlotVisitorsQueue empties.
 * ClonePieces returns a board that shares every grid except the piece grid and visible area, so
 * the pieces' Info objects are still shared with the source.
 */
using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The data of one board: which slot, piece, spawner, behind/above piece, collector and hidden
    /// object is at each row and column (row 0 at the bottom), the visible area, and the falling
    /// and refilling of pieces. Every query returns null outside the board.
    /// </summary>
    public class Board
    {
        /// <summary>
        /// One Slot per cell, null for a hole. RegisterSlot writes it, and a copy from ClonePieces
        /// shares this same array.
        /// </summary>
        readonly Slot[,] _slots;
        /// <summary>
        /// Each cell holds the piece covering it, so a 2x2 piece appears in up to four cells. This
        /// is the only grid a copy gets for itself.
        /// </summary>
        readonly BoardBaseObject[,] _pieces;
        readonly Spawner[,] _spawners;
        readonly BehindBoardBaseObject[,] _behindPieces;
        readonly AboveBoardBaseObject[,] _abovePieces;
        readonly Collector[,] _collectors;
        readonly HiddenObject[,] _hiddenObjects;
        /// <summary>
        /// RegisterConveyor keeps out duplicates, and DestroyBoard empties the list.
        /// </summary>
        readonly List<Conveyor> _conveyors;

        /// <summary>
        /// Consumed from the front by NextSpawnInfo, one entry per spawned piece.
        /// </summary>
        List<BoardPieceInfo> _spawnQueue = new List<BoardPieceInfo>();
        /// <summary>
        /// Each entry is rolled in turn and the first success wins, so later entries get less than
        /// their percent. For example, two entries at 50 give 50% and 25%, and the plain gem
        /// fallback gets the remaining 25%.
        /// </summary>
        Dictionary<BoardPieceInfo, float> _presetSpawnRate = new Dictionary<BoardPieceInfo, float>();
        /// <summary>
        /// Built on first read of SlotsOrder. It is reset to null by RegisterSlot and DestroyBoard
        /// so it gets rebuilt.
        /// </summary>
        List<List<Slot>> _slotsOrder;

        /// <summary>
        /// The visible area starts at minVisibleRow, minVisibleColumn on a scrolling board and
        /// covers the whole board otherwise.
        /// </summary>
        public Board(int rowCount, int colCount, GameBoardType type, int minVisibleRow, int minVisibleColumn)
        {
            RowCount = rowCount;
            ColCount = colCount;
            BoardType = type;
            _slots = new Slot[rowCount, colCount];
            _pieces = new BoardBaseObject[rowCount, colCount];
            _spawners = new Spawner[rowCount, colCount];
            _behindPieces = new BehindBoardBaseObject[rowCount, colCount];
            _abovePieces = new AboveBoardBaseObject[rowCount, colCount];
            _collectors = new Collector[rowCount, colCount];
            _hiddenObjects = new HiddenObject[rowCount, colCount];
            _conveyors = new List<Conveyor>();

            // On a scrolling board the window is VisibleBoardRowCount by VisibleBoardColCount,
            // clipped to the board's edge. With 12 rows and minVisibleRow 5, MaxRow is min(12, 5 +
            // count) - 1, so it never passes row 11.
            if (type == GameBoardType.ScrollingBoard)
            {
                CurrentVisibleArea = new VisibleArea(minVisibleRow,
                                                     Mathf.Min(rowCount, minVisibleRow + Constants.Constants.VisibleBoardRowCount) - 1,
                                                     minVisibleColumn,
                                                     Mathf.Min(colCount, minVisibleColumn + Constants.Constants.VisibleBoardColCount) - 1);
            }
            else
            {
                // A board that does not scroll shows every row and column.
                CurrentVisibleArea = new VisibleArea(0, rowCount - 1, 0, colCount - 1);
            }
            // Passing null falls back to equal weights for six colours, so
            // BoardColorCumulativeProb is set before any spawn.
            SetColorProb(null);
        }

        /// <summary>
        /// A copy with its own piece grid and visible area that holds the same objects; everything
        /// else is shared with the source.
        /// </summary>
        Board(Board source)
        {
            RowCount = source.RowCount;
            ColCount = source.ColCount;
            BoardType = source.BoardType;
            _slots = source._slots;
            // Array.Clone is shallow. The copy's grid can be rearranged freely, but it holds the
            // same piece objects and their Info.
            _pieces = (BoardBaseObject[,])source._pieces.Clone();
            _spawners = source._spawners;
            _behindPieces = source._behindPieces;
            _abovePieces = source._abovePieces;
            _collectors = source._collectors;
            _hiddenObjects = source._hiddenObjects;
            _conveyors = source._conveyors;
            // The copy gets its own VisibleArea, so scrolling the copy leaves the source's area
            // where it was.
            CurrentVisibleArea = new VisibleArea(source.CurrentVisibleArea);
            // The list is shared. SetColorProb assigns a new list rather than editing this one, so
            // the other board keeps its probabilities.
            BoardColorCumulativeProb = source.BoardColorCumulativeProb;
        }

        public int RowCount { get; private set; }

        public int ColCount { get; private set; }

        public GameBoardType BoardType { get; private set; }

        /// <summary>
        /// MoveBoard replaces this with a new VisibleArea rather than changing the current one.
        /// </summary>
        public VisibleArea CurrentVisibleArea { get; set; }

        /// <summary>
        /// Set while a swap is being tried, before it is known whether it stays.
        /// </summary>
        public bool IsTemporary { get; set; }

        /// <summary>
        /// Each regular colour with the sum of the normalised weights up to it; the last sum is 1.
        /// </summary>
        public List<KeyValuePair<BoardPieceColor, float>> BoardColorCumulativeProb { get; private set; }

        /// <summary>
        /// The slots grouped by how far they are from where their gravity ends: group 0 holds the
        /// slots pieces fall to last, group 1 the slots that feed them, and so on.
        /// </summary>
        public List<List<Slot>> SlotsOrder
        {
            get
            {
                if (_slotsOrder == null)
                {
                    // The build happens on first use, so it reflects whatever slots were
                    // registered by then.
                    SetSlotsOrders();
                }
                return _slotsOrder;
            }
        }

        #region Setup
        /// <summary>
        /// A null or all-invalid dictionary falls back to six equally weighted colours.
        /// </summary>
        public void SetColorProb(Dictionary<BoardPieceColor, float> colorWeights)
        {
            List<KeyValuePair<BoardPieceColor, float>> weights = new List<KeyValuePair<BoardPieceColor, float>>();
            float total = 0f;
            if (colorWeights != null)
            {
                foreach (KeyValuePair<BoardPieceColor, float> weight in colorWeights)
                {
                    // Only regular colours with a positive weight count. A zero, a negative weight
                    // or a special colour is dropped and adds nothing to the total.
                    if (BoardPieceUtilities.IsRegularColor(weight.Key) && weight.Value > 0f)
                    {
                        weights.Add(weight);
                        total += weight.Value;
                    }
                }
            }
            // When nothing usable was given, the list is rebuilt from the first six colours of
            // GetColorByOrder, each with weight 1, so each gets one sixth.
            if (total <= 0f)
            {
                weights.Clear();
                foreach (BoardPieceColor color in BoardPieceUtilities.GetColorByOrder(6))
                {
                    weights.Add(new KeyValuePair<BoardPieceColor, float>(color, 1f));
                }
                total = weights.Count;
            }

            // Sorting by the enum makes the cumulative order independent of the dictionary's
            // enumeration order.
            weights.Sort((a, b) => a.Key.CompareTo(b.Key));
            List<KeyValuePair<BoardPieceColor, float>> cumulative = new List<KeyValuePair<BoardPieceColor, float>>();
            float sum = 0f;
            foreach (KeyValuePair<BoardPieceColor, float> weight in weights)
            {
                // Weights are normalised while summed. For colours A:2, B:1, C:1 (total 4) in enum
                // order, the sums come out as 0.5, 0.75, 1.0.
                sum += weight.Value / total;
                cumulative.Add(new KeyValuePair<BoardPieceColor, float>(weight.Key, sum));
            }
            // The last sum is forced to exactly 1, so float rounding cannot leave it just under 1.
            cumulative[cumulative.Count - 1] = new KeyValuePair<BoardPieceColor, float>(cumulative[cumulative.Count - 1].Key, 1f);
            BoardColorCumulativeProb = cumulative;
        }

        /// <summary>
        /// Pieces the spawners create first, in order.
        /// </summary>
        public void SetSpawnQueue(List<BoardPieceInfo> spawnQueue)
        {
            // The list is copied, so later changes to the caller's list do not touch the queue,
            // and null gives an empty queue.
            _spawnQueue = spawnQueue != null ? new List<BoardPieceInfo>(spawnQueue) : new List<BoardPieceInfo>();
        }

        /// <summary>
        /// Percent chance, per spawned piece, of each of these pieces.
        /// </summary>
        public void SetPresetSpawnRate(Dictionary<BoardPieceInfo, float> spawnRate)
        {
            // Unlike the spawn queue, the dictionary itself is kept, not a copy. Null gives an
            // empty dictionary.
            _presetSpawnRate = spawnRate ?? new Dictionary<BoardPieceInfo, float>();
        }

        /// <summary>
        /// This groups slots by their distance along the gravity chain, using SlotOrder with the
        /// orders dictionary as a memo.
        /// </summary>
        public void SetSlotsOrders()
        {
            Dictionary<Slot, int> orders = new Dictionary<Slot, int>();
            // Starting at -1 means a board with no slots ends with an empty list of groups.
            int maxOrder = -1;
            foreach (Slot slot in AllSlots())
            {
                // Each starting slot gets a fresh visiting set, so a cycle is only detected within
                // one chain walk.
                maxOrder = Mathf.Max(maxOrder, SlotOrder(slot, orders, new HashSet<Slot>()));
            }

            _slotsOrder = new List<List<Slot>>();
            for (int i = 0; i <= maxOrder; i++)
            {
                _slotsOrder.Add(new List<Slot>());
            }
            foreach (KeyValuePair<Slot, int> order in orders)
            {
                // Within a group, slots appear in the dictionary's enumeration order, not in any
                // row or column order.
                _slotsOrder[order.Value].Add(order.Key);
            }
        }

        /// <summary>
        /// This returns how many gravity steps separate the slot from the end of its chain. It
        /// memoises results so each slot is walked roughly once.
        /// </summary>
        int SlotOrder(Slot slot, Dictionary<Slot, int> orders, HashSet<Slot> visiting)
        {
            int order;
            if (orders.TryGetValue(slot, out order))
            {
                return order;
            }

            // A slot with no visible gravity target ends its chain and gets order 0. So does a
            // slot met again on the current walk, which stops a gravity loop from recursing
            // forever.
            Slot next = GravityTarget(slot);
            if (next == null || !visiting.Add(slot))
            {
                order = 0;
            }
            else
            {
                // In a down-falling column of three slots, the bottom slot has no target and gets
                // 0, the middle gets 1 and the top gets 2. UpdateBoard therefore fills the bottom
                // first.
                order = SlotOrder(next, orders, visiting) + 1;
            }
            orders[slot] = order;
            return order;
        }

        /// <summary>
        /// Marks the slots that falling pieces can reach: a slot with a spawner, a slot fed by a
        /// reachable slot whose piece can fall, and a portal outlet whose inlet is reachable.
        /// </summary>
        public void CalcAllSlotsReachabilities()
        {
            // Reachability is a fixed point computed over all slots, rebuilt from scratch on each
            // call.
            List<Slot> slots = AllSlots();
            foreach (Slot slot in slots)
            {
                // The seeds are the visible slots that carry a spawner. Every other slot starts
                // unreachable.
                slot.IsReachable = !slot.Info.Invisible && _spawners[slot.Info.Row, slot.Info.Column] != null;
            }

            // Passes repeat until one marks nothing new. A long chain that a pass visits from the
            // wrong end can take one pass per link.
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (Slot slot in slots)
                {
                    if (slot.IsReachable || slot.Info.Invisible)
                    {
                        continue;
                    }

                    Slot source = Feeder(slot);
                    // A feeder passes reachability on only when it is empty or its piece can fall.
                    // An immovable blocker therefore cuts off every slot it would feed.
                    bool reachable = source != null && source.IsReachable && CanPass(source);
                    if (!reachable)
                    {
                        // A portal outlet is tried only when the straight feeder gives nothing,
                        // under the same rule applied to the inlet.
                        source = PortalInlet(slot);
                        reachable = source != null && source.IsReachable && CanPass(source);
                    }
                    if (reachable)
                    {
                        slot.IsReachable = true;
                        changed = true;
                    }
                }
            }
        }
        #endregion

        #region Registration
        public void RegisterSlot(Slot slot)
        {
            // A slot outside the grid is ignored without any error.
            if (InBounds(slot.Info.Row, slot.Info.Column))
            {
                _slots[slot.Info.Row, slot.Info.Column] = slot;
                // A new slot can change gravity chains, so the order cache is dropped.
                _slotsOrder = null;
            }
        }

        /// <summary>
        /// Puts the piece at its info's cell (a 2x2 piece on the cell, the one to its right and the
        /// two below), over any piece there.
        /// </summary>
        public void RegisterPiece(BoardBaseObject piece)
        {
            // Cells already clips to the board. Any cells the piece held earlier are not cleared
            // here.
            foreach (BoardCoordinates cell in Cells(piece))
            {
                _pieces[cell.row, cell.column] = piece;
            }
        }

        public void RegisterSpawner(Spawner spawner)
        {
            Put(_spawners, spawner.Info, spawner);
        }

        public void RegisterCollector(Collector collector)
        {
            Put(_collectors, collector.Info, collector);
        }

        public void RegisterHiddenObject(HiddenObject hiddenObject)
        {
            // The Info cell is the top left corner. The object spans Height rows downward and
            // Width columns rightward, so one at row 5, column 2 with width 2 and height 3 covers
            // rows 5, 4 and 3 in columns 2 and 3.
            for (int r = hiddenObject.Info.Row; r > hiddenObject.Info.Row - hiddenObject.Height; r--)
            {
                for (int c = hiddenObject.Info.Column; c < hiddenObject.Info.Column + hiddenObject.Width; c++)
                {
                    // Cells off the board are skipped, so an object at the edge is registered only
                    // where it fits.
                    if (InBounds(r, c))
                    {
                        _hiddenObjects[r, c] = hiddenObject;
                    }
                }
            }
        }

        public void RegisterBehindBoardPiece(BehindBoardBaseObject piece)
        {
            Put(_behindPieces, piece.Info, piece);
        }

        public void RemoveBehindBoardPiece(BehindBoardBaseObject piece, float visualDelay)
        {
            // The piece is despawned even if the cell already holds a different piece.
            Take(_behindPieces, piece.Info, piece, visualDelay);
        }

        public void RegisterAbovePiece(AboveBoardBaseObject piece)
        {
            Put(_abovePieces, piece.Info, piece);
        }

        public void RemoveAbovePiece(AboveBoardBaseObject piece, float visualDelay)
        {
            Take(_abovePieces, piece.Info, piece, visualDelay);
        }

        /// <summary>
        /// Puts the object at its info's cell of the grid, when the cell is on the board.
        /// </summary>
        void Put<T>(T[,] grid, ObjectInfo info, T obj)
        {
            if (InBounds(info.Row, info.Column))
            {
                grid[info.Row, info.Column] = obj;
            }
        }

        /// <summary>
        /// Takes the piece off its cell of the grid (unless another took the cell) and despawns it.
        /// </summary>
        void Take<T>(T[,] grid, ObjectInfo info, T piece, float visualDelay) where T : Component
        {
            // The cell is cleared only if it still holds this piece, so a piece registered there
            // since then stays.
            if (InBounds(info.Row, info.Column) && grid[info.Row, info.Column] == piece)
            {
                grid[info.Row, info.Column] = null;
            }
            // Despawn runs whether or not the cell was cleared.
            Despawn(piece.gameObject, visualDelay);
        }

        public void RegisterConveyor(Conveyor conveyor)
        {
            if (!_conveyors.Contains(conveyor))
            {
                _conveyors.Add(conveyor);
            }
        }
        #endregion

        #region Queries
        public Slot GetSlot(int row, int col)
        {
            return InBounds(row, col) ? _slots[row, col] : null;
        }

        public BoardBaseObject GetPiece(int row, int col)
        {
            return InBounds(row, col) ? _pieces[row, col] : null;
        }

        /// <summary>
        /// The piece next to piece on that side.
        /// </summary>
        public BoardBaseObject GetPiece(BoardBaseObject piece, Side side)
        {
            // This uses the piece's Info cell, which for a 2x2 piece is its top left cell.
            return GetPiece(piece.Info.Row + GravityUtils.OffsetRow(side), piece.Info.Column + GravityUtils.OffsetCol(side));
        }

        public Spawner GetSpawner(int row, int col)
        {
            return InBounds(row, col) ? _spawners[row, col] : null;
        }

        public BehindBoardBaseObject GetBehindBoardPiece(int row, int col)
        {
            return InBounds(row, col) ? _behindPieces[row, col] : null;
        }

        public AboveBoardBaseObject GetAboveBoardPiece(int row, int col)
        {
            return InBounds(row, col) ? _abovePieces[row, col] : null;
        }

        public Collector GetCollector(int row, int col)
        {
            return InBounds(row, col) ? _collectors[row, col] : null;
        }

        /// <summary>
        /// The hidden object covering that cell.
        /// </summary>
        public HiddenObject GetHiddenObject(int row, int col)
        {
            return InBounds(row, col) ? _hiddenObjects[row, col] : null;
        }

        public List<BoardBaseObject> GetAllPieces()
        {
            // GetPiecesIn leaves out destroyed pieces and lists a 2x2 piece once.
            return GetPiecesIn(0, RowCount - 1, 0, ColCount - 1);
        }

        /// <summary>
        /// The pieces in the visible area, row by row from the lowest.
        /// </summary>
        public List<BoardBaseObject> GetAllVisiblePieces()
        {
            VisibleArea area = CurrentVisibleArea;
            return GetPiecesIn(area.MinRow, area.MaxRow, area.MinColumn, area.MaxColumn);
        }

        public List<BoardBaseObject> FindAllVisiblePieces(BoardPieceType type)
        {
            return GetAllVisiblePieces().FindAll(piece => piece.Info.Type == type);
        }

        public List<BoardBaseObject> FindAllVisiblePieces(IEnumerable<BoardPieceType> types)
        {
            List<BoardPieceType> typeList = new List<BoardPieceType>(types);
            // The types are copied to a list once, so the enumerable is not re-walked for every
            // piece.
            return GetAllVisiblePieces().FindAll(piece => typeList.Contains(piece.Info.Type));
        }

        /// <summary>
        /// The pieces in those rows and columns that lie in the visible area.
        /// </summary>
        public List<BoardBaseObject> GetPiecesInArea(int minRow, int maxRow, int minCol, int maxCol)
        {
            VisibleArea area = CurrentVisibleArea;
            // The requested ranges are narrowed to the visible area. If they do not overlap it,
            // the loops do not run and the list is empty.
            return GetPiecesIn(Mathf.Max(minRow, area.MinRow), Mathf.Min(maxRow, area.MaxRow),
                               Mathf.Max(minCol, area.MinColumn), Mathf.Min(maxCol, area.MaxColumn));
        }

        public List<BoardBaseObject> GetVisiblePiecesOfColor(BoardPieceColor color)
        {
            // A colour that is not regular gives an empty list. A dual-colour piece matches on its
            // secondary colour as well.
            return GetAllVisiblePieces().FindAll(piece => BoardPieceUtilities.IsRegularColor(color) &&
                (piece.Info.Color == color || (piece.Info.Type == BoardPieceType.DualColorMovable && piece.Info.SecondaryColor == color)));
        }

        /// <summary>
        /// A colour of a visible piece, each colour present as likely as another (red when none).
        /// </summary>
        public BoardPieceColor GetRandomVisibleColor()
        {
            // Each distinct colour present is equally likely, whatever its count, so 5 red and 1
            // blue give each colour half. Only primary colours are counted.
            List<BoardPieceColor> colors = VisibleColorCounts().ConvertAll(pair => pair.Key);
            if (colors.Count == 0)
            {
                return BoardPieceColor.Red;
            }
            // The list is sorted by enum value, so the same board and random value give the same
            // colour.
            return colors[RandomNumberManager.Instance.Range(0, colors.Count)];
        }

        public BoardPieceColor GetMostCommonVisibleColor()
        {
            BoardPieceColor best = BoardPieceColor.Red;
            int bestCount = 0;
            // Because the comparison is strict, a tie goes to the colour earlier in enum order.
            // With no regular piece visible, the result stays Red.
            foreach (KeyValuePair<BoardPieceColor, int> count in VisibleColorCounts())
            {
                if (count.Value > bestCount)
                {
                    best = count.Key;
                    bestCount = count.Value;
                }
            }
            return best;
        }

        public IEnumerable<Conveyor> GetAllConveyorBelts()
        {
            // This returns the live list, which RegisterConveyor and DestroyBoard change.
            return _conveyors;
        }

        /// <summary>
        /// Fills the list (when given) with the collectibles on the whole board and returns how many
        /// there are.
        /// </summary>
        public int GetCollectibleCount(List<BoardBaseObject> collectibles)
        {
            // This covers the whole board, not just the visible area. A null list just counts.
            List<BoardBaseObject> found = GetAllPieces().FindAll(piece => piece.Info.Type == BoardPieceType.Collectible);
            if (collectibles != null)
            {
                collectibles.AddRange(found);
            }
            return found.Count;
        }

        /// <summary>
        /// The collectibles that have come to rest on a collector.
        /// </summary>
        public List<BoardBaseObject> GetCollectiblesOnCollectors()
        {
            // A collectible counts only once it has stopped moving on a cell that has a collector.
            return GetAllPieces().FindAll(piece => piece.Info.Type == BoardPieceType.Collectible && !piece.IsMoving &&
                                                    GetCollector(piece.Info.Row, piece.Info.Column) != null);
        }

        public int GetAllHiddenObjects(List<HiddenObject> hiddenObjects)
        {
            // Each hidden object is counted once, however many cells it covers.
            return CollectHiddenObjects(hiddenObjects, false);
        }

        /// <summary>
        /// Like GetAllHiddenObjects, for the hidden objects whose top left slot is visible.
        /// </summary>
        public int GetAllHiddenObjectsInVisibleArea(List<HiddenObject> hiddenObjects)
        {
            // Only the object's Info cell, its top left, decides whether it is visible.
            return CollectHiddenObjects(hiddenObjects, true);
        }

        /// <summary>
        /// The visible slots with no piece.
        /// </summary>
        public int GetEmptySlotsCount()
        {
            int count = 0;
            VisibleArea area = CurrentVisibleArea;
            for (int r = area.MinRow; r <= area.MaxRow; r++)
            {
                for (int c = area.MinColumn; c <= area.MaxColumn; c++)
                {
                    Slot slot = GetSlot(r, c);
                    // Invisible slots are not counted. Locked slots with no piece are counted.
                    if (slot != null && !slot.Info.Invisible && GetPiece(r, c) == null)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// How far the visible collectible nearest to the edge it falls towards is from that edge,
        /// and that edge; 0 when no collectible is visible.
        /// </summary>
        public int GetMinDistFromBound(out Side side)
        {
            // Bottom is returned when no collectible is visible.
            side = Side.Bottom;
            int minDistance = int.MaxValue;
            VisibleArea area = CurrentVisibleArea;
            foreach (BoardBaseObject piece in FindAllVisiblePieces(BoardPieceType.Collectible))
            {
                Slot slot = GetSlot(piece.Info.Row, piece.Info.Column);
                // A collectible whose cell has no slot is treated as falling down.
                Side towards = GravityUtils.ToSide(slot != null ? slot.Info.GravityDirection : Gravity.Down);
                int distance;
                switch (towards)
                {
                    case Side.Top:
                        // For a piece falling towards the top, the distance is measured to MaxRow.
                        // With visible rows 3 to 11, a collectible at row 9 is 2 away.
                        distance = area.MaxRow - piece.Info.Row;
                        break;
                    case Side.Left:
                        distance = piece.Info.Column - area.MinColumn;
                        break;
                    case Side.Right:
                        distance = area.MaxColumn - piece.Info.Column;
                        break;
                    default:
                        // Downward gravity, and any side not listed, measures from MinRow.
                        distance = piece.Info.Row - area.MinRow;
                        break;
                }
                if (distance < minDistance)
                {
                    minDistance = distance;
                    side = towards;
                }
            }
            // With no collectible visible the result is 0, the same as a collectible sitting on
            // its edge.
            return minDistance == int.MaxValue ? 0 : minDistance;
        }

        public bool CheckAnyPieceMoving()
        {
            // This checks the whole board, including pieces outside the visible area.
            foreach (BoardBaseObject piece in GetAllPieces())
            {
                if (piece.IsMoving)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Changes
        /// <summary>
        /// Exchanges the cells of two pieces in the data only. False, with nothing changed, when
        /// either piece may not move; a piece swapped with itself stays.
        /// </summary>
        public bool Swap(BoardBaseObject first, BoardBaseObject second)
        {
            // A null piece refuses the swap.
            if (first == null || second == null)
            {
                return false;
            }
            // Swapping a piece with itself reports success without changing anything.
            if (first == second)
            {
                return true;
            }
            // Both pieces must be able to move and still sit at their Info cell in this grid. A
            // piece whose Info is out of date is rejected.
            if (!CanMove(first) || !CanMove(second) ||
                GetPiece(first.Info.Row, first.Info.Column) != first || GetPiece(second.Info.Row, second.Info.Column) != second)
            {
                return false;
            }

            int row = first.Info.Row;
            int col = first.Info.Column;
            _pieces[row, col] = second;
            _pieces[second.Info.Row, second.Info.Column] = first;
            first.Info.Row = second.Info.Row;
            first.Info.Column = second.Info.Column;
            second.Info.Row = row;
            second.Info.Column = col;
            // Only the grid and Info change here. No waypoint is added, so the pieces' positions
            // on screen are untouched.
            return true;
        }

        /// <summary>
        /// Takes the piece off the board at once and removes its object after visualDelay.
        /// </summary>
        public void DestroyPiece(BoardBaseObject piece, float visualDelay)
        {
            if (piece == null)
            {
                return;
            }
            // The flag is set first, so GetPiecesIn and CanMove ignore the piece while its object
            // waits out visualDelay.
            piece.IsDestroyed = true;
            RemovePieceFromBoard(piece);
            Despawn(piece.gameObject, visualDelay);
        }

        public void DestroyHiddenObject(HiddenObject hiddenObject, float visualDelay)
        {
            // A hidden object spans several cells, so the whole grid is scanned to clear each one.
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColCount; c++)
                {
                    if (_hiddenObjects[r, c] == hiddenObject)
                    {
                        _hiddenObjects[r, c] = null;
                    }
                }
            }
            Despawn(hiddenObject.gameObject, visualDelay);
        }

        /// <summary>
        /// Removes every object of the board.
        /// </summary>
        public void DestroyBoard()
        {
            // The set keeps each object once, so a piece or hidden object listed in several cells
            // is despawned once. The grids are shared with any copy from ClonePieces, so clearing
            // them clears the copy too, except for the copy's own piece grid.
            HashSet<GameObject> objects = new HashSet<GameObject>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColCount; c++)
                {
                    AddObject(objects, _pieces[r, c]);
                    AddObject(objects, _spawners[r, c]);
                    AddObject(objects, _behindPieces[r, c]);
                    AddObject(objects, _abovePieces[r, c]);
                    AddObject(objects, _collectors[r, c]);
                    AddObject(objects, _hiddenObjects[r, c]);
                    Slot slot = _slots[r, c];
                    if (slot != null && slot.Tunnel != null)
                    {
                        // A tunnel's portal is not in any grid and is reached through its slot.
                        AddObject(objects, slot.Tunnel.Portal);
                    }
                    _pieces[r, c] = null;
                    _spawners[r, c] = null;
                    _behindPieces[r, c] = null;
                    _abovePieces[r, c] = null;
                    _collectors[r, c] = null;
                    _hiddenObjects[r, c] = null;
                }
            }
            foreach (Conveyor conveyor in _conveyors)
            {
                AddObject(objects, conveyor);
            }
            _conveyors.Clear();

            // Pieces and furniture are children of the slots, so they go back to the pool first.
            foreach (GameObject obj in objects)
            {
                Despawn(obj, 0f);
            }
            // Slots go last, after the objects parented to them have been returned.
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColCount; c++)
                {
                    if (_slots[r, c] != null)
                    {
                        Despawn(_slots[r, c].gameObject, 0f);
                        _slots[r, c] = null;
                    }
                }
            }
            // No slots are left, so the order cache is dropped.
            _slotsOrder = null;
        }

        public Board ClonePieces()
        {
            // The copy shares the pieces' Info objects, so Swap or MovePiece on it also changes
            // the rows and columns the source's pieces report.
            return new Board(this);
        }

        /// <summary>
        /// Clears the piece's cells in this board's grid; the piece itself is left alone.
        /// </summary>
        public void RemovePieceFromBoard(BoardBaseObject piece)
        {
            // A 3x3 scan around the Info cell reaches all four cells of a 2x2 piece: its origin,
            // the cell to the right and the two below. Only cells still holding this piece are
            // cleared.
            for (int r = piece.Info.Row - 1; r <= piece.Info.Row + 1; r++)
            {
                for (int c = piece.Info.Column - 1; c <= piece.Info.Column + 1; c++)
                {
                    if (GetPiece(r, c) == piece)
                    {
                        _pieces[r, c] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the visible area count slots towards side, less if the board ends first (count is
        /// set to the slots moved). False when it cannot move at all. live is false for a dry run
        /// that is undone afterwards.
        /// </summary>
        public bool MoveBoard(Side side, ref int count, bool live)
        {
            VisibleArea area = CurrentVisibleArea;
            // Height and width are spans (count minus one) and are kept unchanged, so the window
            // never changes size.
            int height = area.MaxRow - area.MinRow;
            int width = area.MaxColumn - area.MinColumn;
            // Clamping keeps the whole window on the board. With 12 rows, visible rows 0 to 8
            // (height 8) and a side whose row offset is +1, count 5 gives clamp(5, 0, 3) = 3.
            int minRow = Mathf.Clamp(area.MinRow + GravityUtils.OffsetRow(side) * count, 0, RowCount - 1 - height);
            int minCol = Mathf.Clamp(area.MinColumn + GravityUtils.OffsetCol(side) * count, 0, ColCount - 1 - width);
            // Count is replaced by the distance actually moved, 3 in that example.
            count = Mathf.Max(Mathf.Abs(minRow - area.MinRow), Mathf.Abs(minCol - area.MinColumn));
            // When already at the edge, nothing changes and false is returned.
            if (count == 0)
            {
                return false;
            }

            CurrentVisibleArea = new VisibleArea(minRow, minRow + height, minCol, minCol + width);
            // live only controls the log line. The area moves either way.
            if (live)
            {
                DebugLog.Log("Board scrolled " + side + " by " + count);
            }
            return true;
        }

        /// <summary>
        /// One step of falling and refilling. Every piece that can fall moves one slot (or through a
        /// portal), and spawners fill their empty slots. When nothing can fall and more than
        /// unfilledSlotsCount slots are empty, pieces slide sideways into the slots no straight fall
        /// reaches. True when anything moved or appeared, or a locked empty slot is still to be
        /// filled.
        /// </summary>
        public bool UpdateBoard(int unfilledSlotsCount)
        {
            // Reachability is recomputed each step, because pieces that moved or were destroyed
            // change which slots can pass pieces on.
            CalcAllSlotsReachabilities();
            // A piece enters this set when it moves, so it moves at most once per step, one slot
            // at a time.
            HashSet<BoardBaseObject> moved = new HashSet<BoardBaseObject>();
            bool changed = false;

            // Groups run from the end of gravity backwards. A slot emptied by a fall is seen later
            // in the same step, so in a down column with an empty bottom, the middle piece drops
            // and then the top piece drops into the middle.
            foreach (List<Slot> group in SlotsOrder)
            {
                foreach (Slot slot in group)
                {
                    // Invisible, locked and occupied slots take nothing.
                    if (!IsOpen(slot))
                    {
                        continue;
                    }
                    // The short-circuit gives a slot at most one newcomer per step: a straight
                    // fall first, then a portal exit, then a new spawn.
                    if (FallInto(slot, Feeder(slot), moved, false) || FallInto(slot, PortalInlet(slot), moved, true) || SpawnInto(slot))
                    {
                        changed = true;
                    }
                }
            }

            // Sliding is the fallback, used only when no straight move or spawn happened and the
            // empty visible slots exceed the allowed count.
            if (!changed && GetEmptySlotsCount() > unfilledSlotsCount)
            {
                foreach (List<Slot> group in SlotsOrder)
                {
                    foreach (Slot slot in group)
                    {
                        // Only slots no straight fall can reach are slid into, so sideways moves
                        // do not compete with falls that can still arrive.
                        if (IsOpen(slot) && !slot.IsReachable && SlideInto(slot, moved))
                        {
                            changed = true;
                        }
                    }
                }
            }
            // An empty slot that is locked (a piece still leaving it, a bonus still showing) fills
            // later, so the board is not settled yet.
            return changed || HasLockedEmptySlot();
        }

        public void ClearSlotVisitorsQueue()
        {
            // MovePiece and SpawnInto fill Visitors. SlideInto will not move a piece into a slot
            // it has already visited until this clears the record.
            foreach (Slot slot in AllSlots())
            {
                slot.Visitors.Clear();
            }
        }

        /// <summary>
        /// Moves every piece on the path one cell along it, the last one to the first cell. True
        /// when a piece moved.
        /// </summary>
        public bool MoveAlongPath(List<BoardCoordinates> path)
        {
            // Two passes are used. The first lifts every movable piece off the path, so the second
            // can drop each into the next cell without overwriting one not yet moved.
            int count = path.Count;
            BoardBaseObject[] onPath = new BoardBaseObject[count];
            bool any = false;
            for (int i = 0; i < count; i++)
            {
                BoardBaseObject piece = GetPiece(path[i].row, path[i].column);
                // A 2x2 piece stays put. So does a piece whose next cell has no slot.
                if (piece != null && !IsLarge(piece.Info.Type) && GetSlot(path[(i + 1) % count].row, path[(i + 1) % count].column) != null)
                {
                    onPath[i] = piece;
                    _pieces[path[i].row, path[i].column] = null;
                    any = true;
                }
            }
            for (int i = 0; i < count; i++)
            {
                BoardBaseObject piece = onPath[i];
                if (piece == null)
                {
                    continue;
                }
                // The index wraps, so on a three-cell path pieces at cells 0, 1 and 2 end at 1, 2
                // and 0.
                BoardCoordinates next = path[(i + 1) % count];
                piece.Info.Row = next.row;
                piece.Info.Column = next.column;
                _pieces[next.row, next.column] = piece;
                piece.AddWaypoint(GetSlot(next.row, next.column));
            }
            return any;
        }
        #endregion

        #region Falling
        bool FallInto(Slot slot, Slot source, HashSet<BoardBaseObject> moved, bool throughPortal)
        {
            // A locked source gives nothing, and neither does a missing feeder or inlet.
            if (source == null || source.IsLocked)
            {
                return false;
            }
            BoardBaseObject piece = GetPiece(source.Info.Row, source.Info.Column);
            // A piece already moved in this step, or one that cannot fall, stays.
            if (piece == null || moved.Contains(piece) || !CanFall(piece))
            {
                return false;
            }

            MovePiece(piece, slot);
            if (throughPortal)
            {
                // A piece leaving a portal is placed one offset behind the outlet, against its
                // gravity. It then appears to come out there rather than travelling across from
                // the inlet.
                piece.transform.position = slot.transform.position - GravityOffset(slot.Info.GravityDirection);
            }
            moved.Add(piece);
            return true;
        }

        bool SlideInto(Slot slot, HashSet<BoardBaseObject> moved)
        {
            Gravity gravity = slot.Info.GravityDirection;
            // The back cell is the neighbour against the slot's gravity. Sliding takes from the
            // cells beside it.
            int backRow = slot.Info.Row - GravityUtils.OffsetRow(gravity);
            int backCol = slot.Info.Column - GravityUtils.OffsetCol(gravity);
            bool vertical = GravityUtils.OffsetRow(gravity) != 0;
            // Side -1 is tried before +1. For gravity that lowers the row, a slot at row 2, column
            // 3 looks at row 3, column 2, then row 3, column 4.
            for (int side = -1; side <= 1; side += 2)
            {
                Slot source = vertical ? GetSlot(backRow, backCol + side) : GetSlot(backRow + side, backCol);
                if (source == null || source.IsLocked || source.Info.Invisible)
                {
                    continue;
                }
                BoardBaseObject piece = GetPiece(source.Info.Row, source.Info.Column);
                // A piece that has already visited this slot in the current run is skipped, so
                // pieces do not slide back and forth.
                if (piece == null || moved.Contains(piece) || !CanFall(piece) || slot.Visitors.Contains(piece))
                {
                    continue;
                }
                MovePiece(piece, slot);
                moved.Add(piece);
                return true;
            }
            return false;
        }

        bool SpawnInto(Slot slot)
        {
            Spawner spawner = GetSpawner(slot.Info.Row, slot.Info.Column);
            // Without a spawner on the slot, or with no BoardManager present, nothing spawns.
            if (spawner == null || !BoardManager.Exists)
            {
                return false;
            }

            // The next info is taken, and a queue entry used up, before the spawn itself is known
            // to succeed.
            BoardPieceInfo info = NextSpawnInfo(spawner);
            info.Row = slot.Info.Row;
            info.Column = slot.Info.Column;
            GameObject obj = BoardManager.Instance.SpawnPieceOnBoard(info);
            if (obj == null)
            {
                return false;
            }
            // Adding the new piece to Visitors keeps it from sliding straight back into this slot.
            slot.Visitors.Add(obj.GetComponent<BoardBaseObject>());
            return true;
        }

        /// <summary>
        /// A collectible while the level wants more on the board, else the next queued piece, else a
        /// preset piece by its chance, else a gem of a random colour.
        /// </summary>
        BoardPieceInfo NextSpawnInfo(Spawner spawner)
        {
            // Collectibles come first, but only while the number on board is below both the
            // session's on-board maximum and its remaining target.
            if (spawner.IsCollectibleSpawner)
            {
                BoardSessionManager session = BoardManager.Instance.CurrentSession;
                int onBoard = GetCollectibleCount(null);
                if (session != null && onBoard < session.CollectibleMaxAllowedOnBoard && onBoard < session.RemainingTargetCount)
                {
                    return new BoardPieceInfo(0, 0, spawner.CollectibleLayer, BoardPieceType.Collectible, BoardPieceColor.RandomColor, false, true);
                }
            }

            if (_spawnQueue.Count > 0)
            {
                // The queued info is copied, so setting Row and Column in SpawnInto leaves the
                // queue entry as it was.
                BoardPieceInfo queued = new BoardPieceInfo(_spawnQueue[0]);
                _spawnQueue.RemoveAt(0);
                return queued;
            }

            foreach (KeyValuePair<BoardPieceInfo, float> preset in _presetSpawnRate)
            {
                // The float is scaled by 100 and compared with the percent. Entries are tried in
                // the dictionary's enumeration order.
                if (RandomNumberManager.Instance.GenerateFloat() * 100f < preset.Value)
                {
                    return new BoardPieceInfo(preset.Key);
                }
            }

            return new BoardPieceInfo(0, 0, 1, BoardPieceType.Gem, BoardPieceColor.NoColor, true, true);
        }

        void MovePiece(BoardBaseObject piece, Slot slot)
        {
            // Only the Info cell is cleared. That covers every piece that can move here, since
            // both 2x2 types fail CanMove.
            _pieces[piece.Info.Row, piece.Info.Column] = null;
            piece.Info.Row = slot.Info.Row;
            piece.Info.Column = slot.Info.Column;
            _pieces[slot.Info.Row, slot.Info.Column] = piece;
            piece.AddWaypoint(slot);
            slot.Visitors.Add(piece);
        }

        /// <summary>
        /// The slot whose pieces fall straight into slot.
        /// </summary>
        Slot Feeder(Slot slot)
        {
            Gravity gravity = slot.Info.GravityDirection;
            Slot source = GetSlot(slot.Info.Row - GravityUtils.OffsetRow(gravity), slot.Info.Column - GravityUtils.OffsetCol(gravity));
            // The cell behind the slot counts as its feeder only if it is visible and its own
            // gravity points at this slot. A neighbour with sideways gravity does not feed it.
            if (source == null || source.Info.Invisible || GravityTarget(source) != slot)
            {
                return null;
            }
            return source;
        }

        /// <summary>
        /// The portal inlet whose pieces come out of slot.
        /// </summary>
        Slot PortalInlet(Slot slot)
        {
            // Only an outlet has an inlet to draw from. An invisible inlet counts as none.
            if (slot.Tunnel == null || !slot.Tunnel.IsOutlet)
            {
                return null;
            }
            Slot inlet = GetSlot(slot.Tunnel.Info.InletRow, slot.Tunnel.Info.InletColumn);
            return inlet != null && !inlet.Info.Invisible ? inlet : null;
        }

        /// <summary>
        /// The slot a piece in slot falls to, or null where its gravity ends.
        /// </summary>
        Slot GravityTarget(Slot slot)
        {
            Gravity gravity = slot.Info.GravityDirection;
            // Invisible slots and cells off the board act as walls, so a chain ends before them.
            Slot target = GetSlot(slot.Info.Row + GravityUtils.OffsetRow(gravity), slot.Info.Column + GravityUtils.OffsetCol(gravity));
            return target != null && !target.Info.Invisible ? target : null;
        }

        bool HasLockedEmptySlot()
        {
            foreach (Slot slot in AllSlots())
            {
                // A locked, visible, empty slot means a piece is still due there.
                if (!slot.Info.Invisible && slot.IsLocked && GetPiece(slot.Info.Row, slot.Info.Column) == null)
                {
                    return true;
                }
            }
            return false;
        }

        bool IsOpen(Slot slot)
        {
            // A slot is open when it is visible, unlocked and empty of pieces.
            return !slot.Info.Invisible && !slot.IsLocked && GetPiece(slot.Info.Row, slot.Info.Column) == null;
        }

        /// <summary>
        /// Pieces pass through an empty slot or one whose piece can fall.
        /// </summary>
        bool CanPass(Slot slot)
        {
            BoardBaseObject piece = GetPiece(slot.Info.Row, slot.Info.Column);
            // An empty slot passes pieces through, and so does one whose piece can fall.
            return piece == null || CanFall(piece);
        }

        bool CanFall(BoardBaseObject piece)
        {
            // Falling uses exactly the same rules as swapping.
            return CanMove(piece);
        }

        static bool CanMove(BoardBaseObject piece)
        {
            // Destroyed or caged pieces, and pieces whose Info is not movable, are refused before
            // any type check.
            if (piece.IsDestroyed || piece.IsCaged || !piece.Info.IsMovable)
            {
                return false;
            }
            switch (piece.Info.Type)
            {
                case BoardPieceType.TwoByTwoImmovable:
                case BoardPieceType.FilmCanisterBlocker:
                case BoardPieceType.ColorImmovable:
                case BoardPieceType.ColorWheel:
                case BoardPieceType.ObjectCreator:
                case BoardPieceType.LighthouseBlocker:
                case BoardPieceType.BonusCombo:
                    return false;
                default:
                    return true;
            }
        }

        static Vector3 GravityOffset(Gravity gravity)
        {
            // The column offset becomes x and the row offset becomes y, scaled by
            // SpawnPositionOffset.
            return new Vector3(GravityUtils.OffsetCol(gravity), GravityUtils.OffsetRow(gravity)) * Constants.Constants.SpawnPositionOffset;
        }
        #endregion

        #region Helpers
        bool InBounds(int row, int col)
        {
            return row >= 0 && row < RowCount && col >= 0 && col < ColCount;
        }

        static bool IsLarge(BoardPieceType type)
        {
            // These two types cover 2x2 cells and are the ones Cells and MoveAlongPath treat as
            // large.
            return type == BoardPieceType.TwoByTwoImmovable || type == BoardPieceType.FilmCanisterBlocker;
        }

        /// <summary>
        /// The cells a piece covers: a 2x2 piece's origin is its top left cell.
        /// </summary>
        List<BoardCoordinates> Cells(BoardBaseObject piece)
        {
            List<BoardCoordinates> cells = new List<BoardCoordinates>();
            // A 2x2 piece at row 5, column 2 covers (5,2), (5,3), (4,2) and (4,3). Cells off the
            // board are left out.
            int size = IsLarge(piece.Info.Type) ? 2 : 1;
            for (int r = 0; r < size; r++)
            {
                for (int c = 0; c < size; c++)
                {
                    if (InBounds(piece.Info.Row - r, piece.Info.Column + c))
                    {
                        cells.Add(new BoardCoordinates(piece.Info.Row - r, piece.Info.Column + c));
                    }
                }
            }
            return cells;
        }

        List<Slot> AllSlots()
        {
            List<Slot> slots = new List<Slot>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColCount; c++)
                {
                    // Slots are listed row by row from row 0, column by column.
                    if (_slots[r, c] != null)
                    {
                        slots.Add(_slots[r, c]);
                    }
                }
            }
            return slots;
        }

        List<BoardBaseObject> GetPiecesIn(int minRow, int maxRow, int minCol, int maxCol)
        {
            List<BoardBaseObject> pieces = new List<BoardBaseObject>();
            // Ranges are clamped to the board, so callers may pass rows or columns outside it.
            for (int r = Mathf.Max(0, minRow); r <= Mathf.Min(RowCount - 1, maxRow); r++)
            {
                for (int c = Mathf.Max(0, minCol); c <= Mathf.Min(ColCount - 1, maxCol); c++)
                {
                    BoardBaseObject piece = _pieces[r, c];
                    // The Contains check keeps a 2x2 piece from being listed once per cell.
                    if (piece != null && !piece.IsDestroyed && !pieces.Contains(piece))
                    {
                        pieces.Add(piece);
                    }
                }
            }
            return pieces;
        }

        List<KeyValuePair<BoardPieceColor, int>> VisibleColorCounts()
        {
            Dictionary<BoardPieceColor, int> counts = new Dictionary<BoardPieceColor, int>();
            foreach (BoardBaseObject piece in GetAllVisiblePieces())
            {
                // Only a piece's primary colour is counted, and only if it is regular.
                if (BoardPieceUtilities.IsRegularColor(piece.Info.Color))
                {
                    int count;
                    counts.TryGetValue(piece.Info.Color, out count);
                    counts[piece.Info.Color] = count + 1;
                }
            }
            List<KeyValuePair<BoardPieceColor, int>> list = new List<KeyValuePair<BoardPieceColor, int>>(counts);
            // Sorting by enum gives a stable order for the index in GetRandomVisibleColor and for
            // ties in GetMostCommonVisibleColor.
            list.Sort((a, b) => a.Key.CompareTo(b.Key));
            return list;
        }

        int CollectHiddenObjects(List<HiddenObject> hiddenObjects, bool visibleOnly)
        {
            List<HiddenObject> found = new List<HiddenObject>();
            for (int r = 0; r < RowCount; r++)
            {
                for (int c = 0; c < ColCount; c++)
                {
                    HiddenObject hidden = _hiddenObjects[r, c];
                    // A multi-cell hidden object is added once. In visible-only mode its top left
                    // cell must lie in the current area.
                    if (hidden == null || found.Contains(hidden) ||
                        (visibleOnly && !CurrentVisibleArea.InsideVisibleArea(hidden.Info.Row, hidden.Info.Column)))
                    {
                        continue;
                    }
                    found.Add(hidden);
                }
            }
            if (hiddenObjects != null)
            {
                hiddenObjects.AddRange(found);
            }
            return found.Count;
        }

        static void AddObject(HashSet<GameObject> objects, Component component)
        {
            // Unity's equality test also treats a destroyed component as null, so such a component
            // is skipped.
            if (component != null)
            {
                objects.Add(component.gameObject);
            }
        }

        static void Despawn(GameObject obj, float delay)
        {
            if (obj == null)
            {
                return;
            }
            // A positive delay returns the object to the TrashMan pool later. Zero or a negative
            // delay returns it at once.
            if (delay > 0f)
            {
                TrashMan.despawnAfterDelay(obj, delay);
            }
            else
            {
                TrashMan.despawn(obj);
            }
        }
        #endregion
    }
}
