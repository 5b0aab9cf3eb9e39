/*
 * Finds runs of matching pieces on a board, sorts them into shapes that can create bonus pieces,
 * and lists the swaps that make matches. From an origin piece, GetMatchesHorizontally and
 * GetMatchesVertically collect the unbroken matching runs on each side within the visible area.
 * One of the IsMatch methods then decides whether the runs form a six, five, L, T, four or three
 * and trims the lists to that shape, and GetNeighborsOfMatches records the pieces bordering it.
 * The board-wide search applies those checks in that priority order on a cloned board, removing
 * claimed pieces. Move search tries each adjacent swap on the live board, evaluates it, then swaps
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvtaTix.Match.Core
{
/// <summary>
/// A static class containing algorithms for getting combinations of matched pieces from a board, and determining the type of combo a special match will create.
/// </summary>
public static class MatchSolver
{
    /// <summary>
    /// This method determines if two pieces are adjacent vertically or horizontally to each other.
    /// </summary>
    /// <param name="p1">First player piece to check.</param>
    /// <param name="p2">Second player piece to check.</param>
    /// <returns>True if they are vertical/horizontal neighbors. False if not.</returns>
    public static bool AreVerticalOrHorizontalNeighbors(BoardBaseObject p1, BoardBaseObject p2)
    {
        // One coordinate must be shared and neither may differ by more than one, so (3,4) and
        // (3,5) pass while the diagonal pair (3,4) and (4,5) fails because neither row nor column
        // is shared.
        return (p1.Info.Column == p2.Info.Column || p1.Info.Row == p2.Info.Row)
               && Mathf.Abs(p1.Info.Column - p2.Info.Column) <= 1 && Mathf.Abs(p1.Info.Row - p2.Info.Row) <= 1;
    }

    /// <summary>
    /// This method determines if a swap of two special match pieces like two Draggable Bonus pieces, or a DraggableBonus and a match five, etc., 
    /// will result in a valid combo between them. For example, a Bonus piece (combined with a match five), or match five combined with a Match five, match six, or L, etc.
    /// </summary>
    /// <param name="p1">First player piece to check.</param>
    /// <param name="p2">Second player piece to check</param>
    /// <param name="comboType">The combo that will be created as a result of this match.</param>
    /// <returns>True if the swap results in a valid combo match.</returns>
    public static bool IsSpecialMatch(BoardBaseObject p1, BoardBaseObject p2, out ComboMatchType comboType)
    {
        // Because && binds tighter than ||, this reads as a MatchFive or MatchSix swapped with a
        // Gem, in either order. Two MatchFive pieces do not pass here and fall through to the
        // bonus-pair test below.
        if((p1.Info.Type.Equals(BoardPieceType.MatchFive) || p1.Info.Type.Equals(BoardPieceType.MatchSix)) && p2.Info.Type.Equals(BoardPieceType.Gem) ||
           (p2.Info.Type.Equals(BoardPieceType.MatchFive) || p2.Info.Type.Equals(BoardPieceType.MatchSix)) && p1.Info.Type.Equals(BoardPieceType.Gem))
        {
            comboType = ComboMatchTypeUtilities.GetComboType(p1.Info.Type, p2.Info.Type);
            return true;
        }
        // Any two pieces that BoardPieceUtilities counts as bonus pieces form a combo when
        // swapped; no color is compared.
        if(BoardPieceUtilities.IsBonusPiece(p1.Info.Type) && BoardPieceUtilities.IsBonusPiece(p2.Info.Type))
        {
            comboType = ComboMatchTypeUtilities.GetComboType(p1.Info.Type, p2.Info.Type);
            return true;
        }
        // comboType is an out parameter, so it must be assigned on the false path as well; None
        // tells callers that no combo applies.
        comboType = ComboMatchType.None;
        return false;
    }

    /// <summary>
    /// Generates the match combos based on the specified board, using all of its visible pieces.
    /// </summary>
    /// <param name="board">The board where to find matches on.</param>
    /// <returns>The list of match combos found.</returns>
    public static MatchesInfo GetMatches(Board board)
    {
        // Every visible piece becomes a candidate origin.
        return GetMatches(board, board.GetAllVisiblePieces());
    }

    /// <summary>
    /// Generates the match combos based on the specified board. Limits the searching to a selected set of pieces specified by the list originList.
    /// </summary>
    /// <param name="board">The board where to find matches on.</param>
    /// <param name="originList">The origin list where to find matches on.</param>
    /// <returns>The list of match combos found.</returns>
    public static MatchesInfo GetMatches(Board board, List<BoardBaseObject> originList)
    {
        // The search works on a clone so matched pieces can be removed as they are claimed without
        // touching the live board; every scan and removal below uses boardCopy.
        var boardCopy = board.ClonePieces();
        var foundMatches = new MatchesInfo();
        // Holds every piece already claimed by a match, and an origin listed here is skipped in
        // all later passes. Only the keys are read.
        var removedPieces = new Dictionary<BoardBaseObject, bool>();

        // We need to look for match sixes first because last resort always should be match threes.
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            // A fresh MatchInfo per origin and per pass keeps the clearing that a failed
            // IsMatchSix does from carrying into later passes.
            var currentMatchInfo = new MatchInfo(p);
            // Runs are rescanned on boardCopy in every pass because pieces removed by earlier
            // matches break runs that used to pass through them.
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            // Passes go from the largest shape to the smallest so that a piece is claimed by the
            // biggest shape it belongs to. For example, the corner of an L sees three pieces each
            // way; if the three pass ran first, IsMatchThree would accept the horizontal run and
            // clear the vertical one, losing the L.
            if(IsMatchSix(currentMatchInfo))
            {
                // Neighbors are gathered after the check has trimmed the lists and while the
                // matched pieces are still on boardCopy.
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    // Removing the pieces from the copy keeps later scans from counting them
                    // again, and marking them in removedPieces keeps them from serving as origins.
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Look for match fives before we can find match Ls, Ts and match fours.
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            var currentMatchInfo = new MatchInfo(p);
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            // For a run of exactly five, only the centre piece passes as origin, since two matches
            // are needed on each side.
            if(IsMatchFive(currentMatchInfo))
            {
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Look for match L's
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            var currentMatchInfo = new MatchInfo(p);
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            // For any one origin the L and T tests cannot both pass: a T needs exactly one match
            // on each side along one line, while an L needs two or more on one side of both lines.
            if(IsMatchL(currentMatchInfo))
            {
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Look for match T's 
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            var currentMatchInfo = new MatchInfo(p);
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            if(IsMatchT(currentMatchInfo))
            {
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Look for match fours
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            var currentMatchInfo = new MatchInfo(p);
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            // The four test needs pieces on both sides of the origin, so a run at columns 2 to 5
            // is not found from column 2 (left 0) but is found from column 3 (left 1, right 2).
            if(IsMatchFour(currentMatchInfo))
            {
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Look for match threes
        foreach(var p in originList)
        {
            if(removedPieces.ContainsKey(p))
            {
                continue;
            }

            var currentMatchInfo = new MatchInfo(p);
            GetMatchesHorizontally(boardCopy, currentMatchInfo);
            GetMatchesVertically(boardCopy, currentMatchInfo);

            if(IsMatchThree(currentMatchInfo))
            {
                GetNeighborsOfMatches(boardCopy, currentMatchInfo);

                foreach(var matchedPiece in currentMatchInfo.AllMatchedPieces)
                {
                    boardCopy.RemovePieceFromBoard(matchedPiece);
                    removedPieces.Add(matchedPiece, true);
                }
                foundMatches.AddMatchInfo(currentMatchInfo);
            }
        }

        // Callers get null, not an empty MatchesInfo, when no pass found anything.
        return foundMatches.AllMatchesInfo.Count == 0 ? null : foundMatches;
    }

    /// <summary>
    /// Generates the match combo formed around the specified piece.
    /// </summary>
    /// <param name="board">The board on where to check for the matches.</param>
    /// <param name="obj">The origin piece of the match.</param>
    /// <returns>The match found, or null if there is none.</returns>
    public static MatchInfo GetMatches(Board board, BoardBaseObject obj)
    {
        // Unlike the board-wide overload, this scans the board it is given directly, with no clone
        // and no removal, so GetMatchesFromSwap can evaluate a trial swap on the live board.
        var currentMatchInfo = new MatchInfo(obj);
        GetMatchesHorizontally(board, currentMatchInfo);
        GetMatchesVertically(board, currentMatchInfo);

        // Here all the checks share this one MatchInfo, in the same priority order as the
        // board-wide passes.
        if(FindMatchThreeOrBonus(currentMatchInfo))
        {
            GetNeighborsOfMatches(board, currentMatchInfo);
            return currentMatchInfo;
        }

        return null;
    }

    /// <summary>
    /// Each walk leaves the origin within the visible columns and stops at the first empty cell or
    /// piece that does not match the origin, so cells beyond a gap are never examined. Example:
    /// same-colored pieces at columns 2 to 6 of the origin's row with the origin at column 4; the
    /// left walk adds 3 then 2 and stops at 1, and the right walk adds 5 and 6 and stops at 7.
    /// </summary>
    private static void GetMatchesHorizontally(Board board, MatchInfo matchInfo)
    {
        var origin = matchInfo.Origin;

        var originRow = origin.Info.Row;
        var originColumn = origin.Info.Column;
        var minColumn = board.CurrentVisibleArea.MinColumn;
        var maxColumn = board.CurrentVisibleArea.MaxColumn;

        if(originColumn != minColumn) // look through the left.
        {
            for(var col = originColumn - 1; col >= minColumn; --col)
            {
                var p = board.GetPiece(originRow,col);
                                
                if(p != null && p.IsMatched(origin))
                {
                    matchInfo.AddHorizontalMatch(p, true);                        
                }
                else
                {
                    break;
                }
            }
        }
        if(originColumn != maxColumn)
        {
            for(var col = originColumn + 1; col <= maxColumn; ++col)
            {
                var p = board.GetPiece(originRow, col);
                                
                if(p != null && p.IsMatched(origin))
                {
                    matchInfo.AddHorizontalMatch(p, false);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same walk along the origin's column. Lower rows are the down side and higher rows the up
    /// side, matching how GetAllPossibleMoves names row + 1 as up; the flag is false for the lower
    /// walk and true for the upper one.
    /// </summary>
    private static void GetMatchesVertically(Board board, MatchInfo matchInfo)
    {
        var origin = matchInfo.Origin;

        var originRow = origin.Info.Row;
        var originColumn = origin.Info.Column;
        var minRow = board.CurrentVisibleArea.MinRow;
        var maxRow = board.CurrentVisibleArea.MaxRow;

        if(originRow != minRow)
        {
            for(var row = originRow - 1; row >= minRow; --row)
            {
                var p = board.GetPiece(row, originColumn);

                if(p != null && p.IsMatched(origin))
                {
                    matchInfo.AddVerticalMatch(p, false);
                }
                else
                {
                    break;
                }
            }
        }

        if(originRow != maxRow)
        {
            for(var row = originRow + 1; row <= maxRow; ++row)
            {
                var p = board.GetPiece(row, originColumn);

                if(p != null && p.IsMatched(origin))
                {
                    matchInfo.AddVerticalMatch(p, true);
                }
                else
                    break;
            }
        }
    }

    /// <summary>
    /// Generates the affected neighbors of a created match.
    /// </summary>
    /// <param name="board">The board to generate the neighbors for.</param>
    /// <param name="matchInfo">The match info where to save the neighbors into.</param>
    private static void GetNeighborsOfMatches(Board board, MatchInfo matchInfo)
    {
        // It is called only after one of the checks has accepted and trimmed the match.
        var matchedPieces = matchInfo.AllMatchedPieces;

        var directions = new List<Side>()
        {
            Side.Bottom,
            Side.Top,
            Side.Left,
            Side.Right
        };

        foreach(var piece in matchedPieces)
        {
            // A caged matched piece adds no neighbors.
            if(piece.IsCaged)
            {
                continue;
            }

            foreach(var side in directions)
            {
                var p = board.GetPiece(piece, side);
                // Empty sides, cells outside the visible area and pieces that belong to the match
                // are skipped, so every recorded neighbor borders the shape from outside.
                if(p == null ||
                   !board.CurrentVisibleArea.InsideVisibleArea(p.Info.Row, p.Info.Column) ||
                   matchedPieces.Contains(p))
                {
                    continue;
                }

                // A matched ColorChangingBlocker affects only an adjacent ColorWheel; every other
                // neighbor of it is ignored.
                if(piece.Info.Type == BoardPieceType.ColorChangingBlocker && p.Info.Type != BoardPieceType.ColorWheel)
                {
                    continue;
                }

                matchInfo.AddAffectedNeighbor(p);
            }
        }
    }   
    
    /// <summary>
    /// The checks stop at the first that accepts, so only that shape trims the lists. A failing
    /// IsMatchSix also clears any run of two or fewer, and the later tests see that. Example:
    /// horizontal count 3 and vertical count 2; the six test clears the vertical run, five, L, T
    /// and four reject, and IsMatchThree accepts the horizontal three.
    /// </summary>
    private static bool FindMatchThreeOrBonus(MatchInfo matchInfo)
    {
        var createBonus = false;

        // createBonus is still false here, so IsMatchSix always runs.
        if(!createBonus)
        {
            createBonus = IsMatchSix(matchInfo);
        }

        if(!createBonus)
        {
            createBonus = IsMatchFive(matchInfo);
        }

        if(!createBonus)
        {
            createBonus = IsMatchL(matchInfo);
        }

        if(!createBonus)
        {
            createBonus = IsMatchT(matchInfo);
        }

        if(!createBonus)
        {
            createBonus = IsMatchFour(matchInfo);
        }

        if(!createBonus)
        {
            createBonus = IsMatchThree(matchInfo);
        }

        return createBonus;
    }

    private static bool IsMatchThree(MatchInfo matches)
    {
        var isThree = false;

        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;

        // When both runs count exactly three, the horizontal one wins and the vertical list is
        // cleared. A three sets no CreatedBonus, and counts of four or more fail here.
        if(countH == 3)
        {
            isThree = true;
            matches.VerticalMatchedPieces.Clear();
        }
        else if(countV == 3)
        {
            isThree = true;
            matches.HorizontalMatchedPieces.Clear();
        }

        return isThree;
    }

    private static bool IsMatchFour(MatchInfo matches)
    {
        var isFour = false;

        var origin = matches.Origin;
        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;
        var left = matches.LeftMatchCount;
        var right = matches.RightMatchCount;
        var up = matches.UpMatchCount;
        var down = matches.DownMatchCount;

        var createdBonus = new BonusInfo();

        // A horizontal four with pieces on both sides of the origin creates a VMatchFour in the
        // origin's color at its cell; a vertical four creates an HMatchFour. The count must equal
        // four exactly, so longer runs never pass as fours.
        if(countH == 4 && left > 0 && right > 0)
        {
            isFour = true;
            createdBonus.Assign(BoardPieceType.VMatchFour, origin.Info.Color, origin.Info.Row, origin.Info.Column);
            matches.CreatedBonus = createdBonus;
            matches.VerticalMatchedPieces.Clear();
        }
        else if(countV == 4 && up > 0 && down > 0)
        {
            isFour = true;
            createdBonus.Assign(BoardPieceType.HMatchFour, origin.Info.Color, origin.Info.Row, origin.Info.Column);
            matches.CreatedBonus = createdBonus;
            matches.HorizontalMatchedPieces.Clear();
        }

        return isFour;
    }

    private static bool IsMatchFive(MatchInfo matches)
    {
        var isFive = false;

        var piece = matches.Origin;
        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;
        var left = matches.LeftMatchCount;
        var right = matches.RightMatchCount;
        var up = matches.UpMatchCount;
        var down = matches.DownMatchCount;

        var createdBonus = new BonusInfo();

        // Example: a run at columns 1 to 7 with the origin at column 3 (left 2, right 4) passes,
        // and the filter keeps columns 1 to 5, the five pieces within two columns of the origin.
        if(countH >= 5 && left >= 2 && right >= 2)
        {
            isFive = true;
            // The bonus is Rainbow rather than the origin's color, and is placed at the origin's
            // cell.
            createdBonus.Assign(BoardPieceType.MatchFive, BoardPieceColor.Rainbow, piece.Info.Row, piece.Info.Column);
            matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => Math.Abs(p.Info.Column - piece.Info.Column) <= 2).ToList();
            matches.VerticalMatchedPieces.Clear();
            matches.CreatedBonus = createdBonus;
        }
        else if(countV >= 5 && up >= 2 && down >= 2)
        {
            isFive = true;
            createdBonus.Assign(BoardPieceType.MatchFive, BoardPieceColor.Rainbow, piece.Info.Row, piece.Info.Column);
            matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => Math.Abs(p.Info.Row - piece.Info.Row) <= 2).ToList();
            matches.HorizontalMatchedPieces.Clear();
            matches.CreatedBonus = createdBonus;
        }

        return isFive;
    }

    private static bool IsMatchT(MatchInfo matches)
    {
        var isT = false;

        var piece = matches.Origin;
        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;
        var left = matches.LeftMatchCount;
        var right = matches.RightMatchCount;
        var up = matches.UpMatchCount;
        var down = matches.DownMatchCount;

        var createdBonus = new BonusInfo();

        // Both runs must hold at least three pieces before either T orientation is considered.
        if(countV >= 3 && countH >= 3)
        {
            // verticalT means the origin is the middle of a vertical three and the stem runs at
            // least two pieces left or right; horizontalT is the same turned. They cannot both
            // hold, since verticalT needs up and down both equal to one while horizontalT needs
            // one of them to be two or more.
            var verticalT = up == 1 && down == 1 && (left >= 2 || right >= 2);
            var horizontalT = left == 1 && right == 1 && (up >= 2 || down >= 2);

            if(verticalT)
            {
                isT = true;
                createdBonus.Assign(BoardPieceType.MatchT, piece.Info.Color, piece.Info.Row, piece.Info.Column);

                // The stem keeps at most two pieces beyond the origin, with left taking priority
                // when both sides qualify. Example: origin (5,5) with (6,5) and (4,5) above and
                // below and (5,4), (5,3), (5,2) to the left keeps columns 3 to 5.
                if(left >= 2)
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column <= piece.Info.Column && !(p.Info.Column < piece.Info.Column - 2)).ToList();
                }
                else
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column >= piece.Info.Column && !(p.Info.Column > piece.Info.Column + 2)).ToList();
                }
                matches.CreatedBonus = createdBonus;
            }
            else if(horizontalT)
            {
                isT = true;
                createdBonus.Assign(BoardPieceType.MatchT, piece.Info.Color, piece.Info.Row, piece.Info.Column);

                // Down, the lower rows, takes priority over up when both hold two or more.
                if(down >= 2)
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row <= piece.Info.Row && !(p.Info.Row < piece.Info.Row - 2)).ToList();
                }
                else
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row >= piece.Info.Row && !(p.Info.Row > piece.Info.Row + 2)).ToList();
                }
                matches.CreatedBonus = createdBonus;
            }
        }

        return isT;
    }

    private static bool IsMatchL(MatchInfo matches)
    {
        var isL = false;

        var piece = matches.Origin;
        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;        
        var left = matches.LeftMatchCount;
        var right = matches.RightMatchCount;
        var up = matches.UpMatchCount;
        var down = matches.DownMatchCount;
        
        var createdBonus = new BonusInfo();

        if(countH >= 3 && countV >= 3)
        {
            // An L needs two or more matches on at least one side in each direction. A plus shape
            // with two on every arm would also pass, but both callers run IsMatchSix first, which
            // takes it.
            var validVertical = up >= 2 || down >= 2;
            var validHorizontal = left >= 2 || right >= 2;

            if(validVertical && validHorizontal)
            {
                isL = true;
                createdBonus.Assign(BoardPieceType.MatchL, piece.Info.Color, piece.Info.Row, piece.Info.Column);

                // Each arm keeps one side of the origin up to two cells away, preferring up over
                // down and left over right. Example: corner at (5,5) with (6,5), (7,5) above and
                // (5,6), (5,7) to the right keeps rows 5 to 7 and columns 5 to 7.
                if(up >= 2)
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row >= piece.Info.Row && !(p.Info.Row > piece.Info.Row + 2)).ToList();
                }
                else
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row <= piece.Info.Row && !(p.Info.Row < piece.Info.Row - 2)).ToList();
                }

                if(left >= 2)
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column <= piece.Info.Column && !(p.Info.Column < piece.Info.Column - 2)).ToList();
                }
                else
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column >= piece.Info.Column && !(p.Info.Column > piece.Info.Column + 2)).ToList();
                }

                matches.CreatedBonus = createdBonus;
            }
        }

        return isL;
    }

    private static bool IsMatchSix(MatchInfo matches)
    {
        var isSix = false;

        var piece = matches.Origin;
        var countH = matches.HorizontalMatchedPieces.Count;
        var countV = matches.VerticalMatchedPieces.Count;
        var left = matches.LeftMatchCount;
        var right = matches.RightMatchCount;
        var up = matches.UpMatchCount;
        var down = matches.DownMatchCount;

        var createdBonus = new BonusInfo();

        // A six is a five-long line centred on the origin plus at least one more matching piece on
        // the crossing line. Example: origin (5,5), row 5 matching from column 3 to 7 and a match
        // at (6,5) give left 2, right 2 and countV 2, so conditionH holds.
        var conditionH = countH >= 5 && left >= 2 && right >= 2 && countV >= 2;
        var conditionV = countV >= 5 && up >= 2 && down >= 2 && countH >= 2;
        if(conditionH || conditionV)
        {
            isSix = true;
            createdBonus.Assign(BoardPieceType.MatchSix, BoardPieceColor.Rainbow, piece.Info.Row, piece.Info.Column);

            // The long run is cut to the five pieces within two cells of the origin, and the
            // crossing run to the origin and its nearest cell on one side, with up or left
            // preferred. In the example the vertical list keeps rows 5 and 6.
            if(countH >= 5)
            {
                matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => Math.Abs(p.Info.Column - piece.Info.Column) <= 2).ToList();

                if(up >= 1)
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row >= piece.Info.Row && !(p.Info.Row > piece.Info.Row + 1)).ToList();
                }
                else
                {
                    matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => p.Info.Row <= piece.Info.Row && !(p.Info.Row < piece.Info.Row - 1)).ToList();
                }
            }
            else
            {
                matches.VerticalMatchedPieces = matches.VerticalMatchedPieces.Where(p => Math.Abs(p.Info.Row - piece.Info.Row) <= 2).ToList();

                if(left >= 1)
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column <= piece.Info.Column && (piece.Info.Column - p.Info.Column) <= 1).ToList();
                }
                else
                {
                    matches.HorizontalMatchedPieces = matches.HorizontalMatchedPieces.Where(p => p.Info.Column >= piece.Info.Column && (p.Info.Column - piece.Info.Column) <= 1).ToList();
                }
            }
            matches.CreatedBonus = createdBonus;
        }
        else
        {
            // On failure, runs of two or fewer are cleared and their side counts zeroed, so the
            // later checks that share this MatchInfo in FindMatchThreeOrBonus see no short run;
            // longer runs are left for them.
            if(countH <= 2)
            {
                matches.HorizontalMatchedPieces.Clear();
                matches.LeftMatchCount = 0;
                matches.RightMatchCount = 0;
            }

            if(countV <= 2)
            {
                matches.VerticalMatchedPieces.Clear();
                matches.UpMatchCount = 0;
                matches.DownMatchCount = 0;
            }
        }

        return isSix;
    }

    /// <summary>
    /// Picks a random move on the board based on what pieces are currently visible, and their current position.
    /// </summary>
    /// <param name="board">The current played board.</param>
    /// <returns>A random move found on the board, or null if there is none.</returns>
    public static BoardMoveData GetRandomMove(Board board)
    {
        // Cells are scanned from the lowest visible row upward while moves collect. A random pick
        // is returned as soon as three or more moves exist, or once the scan reaches the midpoint
        // row with one or two moves; further rows are read only while neither holds.
        var allMoves = new List<BoardMoveData>();

        var minVisibleRow = board.CurrentVisibleArea.MinRow;
        var maxVisibleRow = board.CurrentVisibleArea.MaxRow;
        var minVisibleColumn = board.CurrentVisibleArea.MinColumn;
        var maxVisibleColumn = board.CurrentVisibleArea.MaxColumn;

        for(var row = minVisibleRow; row <= maxVisibleRow; ++row)
        {
            for(var col = minVisibleColumn; col <= maxVisibleColumn; ++col)
            {
                GetAllPossibleMoves(row, col, board, allMoves);

                if(allMoves.Count >= 3)
                {
                    return allMoves[RandomNumberManager.Instance.Range(0, allMoves.Count, false)];
                }

                // The midpoint uses integer division. Example: visible rows 0 to 8 give a midpoint
                // of 4, so with two moves found by row 4 the search stops there instead of
                // scanning rows 5 to 8.
                if(row >= (maxVisibleRow + minVisibleRow) / 2 && allMoves.Count > 0 && allMoves.Count <= 2)
                {
                    return allMoves[RandomNumberManager.Instance.Range(0, allMoves.Count, false)];
                }
            }
        }

        // Null is returned only when no visible swap yields a move.
        return null;
    }

    /// <summary>
    /// Returns all match combos available on the board based on the pieces currently visible on the board.
    /// </summary>
    /// <param name="board">The board where to get the possible moves.</param>
    /// <returns>The possible moves on the board.</returns>
    public static List<BoardMoveData> GetPossibleMoves(Board board)
    {
        // Each adjacent pair is tested from both of its cells. A swap is recorded once for each
        // cell whose piece matches after it, and a special pair can appear twice, once in each
        // order.
        var allMoves = new List<BoardMoveData>();

        var minVisibleRow = board.CurrentVisibleArea.MinRow;
        var maxVisibleRow = board.CurrentVisibleArea.MaxRow;
        var minVisibleColumn = board.CurrentVisibleArea.MinColumn;
        var maxVisibleColumn = board.CurrentVisibleArea.MaxColumn;

        for(var row = minVisibleRow; row <= maxVisibleRow; ++row)
        {
            for(var col = minVisibleColumn; col <= maxVisibleColumn; ++col)
            {
                GetAllPossibleMoves(row, col, board, allMoves);
            }
        }

        return allMoves;
    }

    private static void GetMatchesFromSwap(Board board, BoardBaseObject currentPiece, BoardBaseObject pieceToSwap, Gravity moveSide, List<BoardMoveData> moves)
    {
        // Nothing is recorded when there is no neighbor or the board refuses the swap; no swap
        // took place then, so nothing needs undoing.
        if(pieceToSwap == null || !board.Swap(pieceToSwap, currentPiece))
        {
            return;
        }

        ComboMatchType comboType;
        if(!IsSpecialMatch(currentPiece, pieceToSwap, out comboType))
        {
            // The pieces now sit in each other's cells, so this finds the match currentPiece makes
            // at its new position on the live board. The partner's own match is found when the
            // loop reaches the partner's cell.
            var matchInfo = GetMatches(board, currentPiece);
            if(matchInfo != null)
            {
               // moveSide records the direction of the swap as seen from currentPiece.
               moves.Add(new BoardMoveData(matchInfo, moveSide));
            }
        }
        else // Considering special match seen as valid move here.
        {
            // The move's sides are read from the pieces in their own cells.
            board.Swap(pieceToSwap, currentPiece);
            moves.Add(new BoardMoveData(currentPiece, pieceToSwap));
            // Swapping again restores the trial state so the shared undo below leaves the board as
            // it was; this branch makes four swaps in all, an even number.
            board.Swap(pieceToSwap, currentPiece);
        }

        // Undoes the trial swap for both branches. The live board must end unchanged because
        // GetAllPossibleMoves goes on testing other cells on it.
        board.Swap(pieceToSwap, currentPiece);
    }

    private static void GetAllPossibleMoves(int row, int col, Board board, List<BoardMoveData> moves)
    {
        // An empty cell has nothing to swap.
        var currentPiece = board.GetPiece(row, col);

        if(currentPiece == null)
        {
            return;
        }

        var minVisibleRow = board.CurrentVisibleArea.MinRow;
        var maxVisibleRow = board.CurrentVisibleArea.MaxRow;
        var minVisibleColumn = board.CurrentVisibleArea.MinColumn;
        var maxVisibleColumn = board.CurrentVisibleArea.MaxColumn;

        // Each direction is tried only when the neighbor cell lies inside the visible area; up is
        // row + 1 and down is row - 1.
        if(col > minVisibleColumn)
        {
            var leftPiece = board.GetPiece(row, col - 1);
            GetMatchesFromSwap(board, currentPiece, leftPiece, Gravity.Left, moves);
        }
        if(col < maxVisibleColumn)
        {
            var rightPiece = board.GetPiece(row, col + 1);
            GetMatchesFromSwap(board, currentPiece, rightPiece, Gravity.Right, moves);
        }
        if(row < maxVisibleRow)
        {
            var upPiece = board.GetPiece(row + 1, col);
            GetMatchesFromSwap(board, currentPiece, upPiece, Gravity.Up, moves);
        }
        if(row > minVisibleRow)
        {
            var downPiece = board.GetPiece(row - 1, col);
            GetMatchesFromSwap(board, currentPiece, downPiece, Gravity.Down, moves);
        }
    }
}
}
