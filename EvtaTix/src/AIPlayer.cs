/*
 * Picks a move for a computer-controlled player by scoring every move the match solver finds on
 * the current board and choosing at random among the top scorers. Create chooses a subclass by
 * game mode. Each subclass overrides only how a move is judged to reach the level's objectives
 * and, for hidden-object mode, a mode bonus. GetNextMove adds fixed weights for objectives, match
 * shape, broken bonuses, color wheels and the mode bonus. In FindBehindAIPlayer,
 * ContainsCurrentObjective sets a field that SpecialWeightInMode reads next, so those two calls
 * must stay in that order for each move.
 */
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;

public class AIPlayer
{
    /// <summary>
    /// Score parts that GetNextMove adds together for each candidate move. The relative sizes
    /// decide ties between goals: for example, a plain swap of two pieces (110) outscores a T-shape
    /// match with no objective (30), but a T-shape match that also hits an objective scores 130.
    /// </summary>
    protected enum MatchWeight
    {
        Match3 = 10,
        Match4 = 20,
        MatchL = 25,
        MatchT = 30,
        Match5 = 40,
        Match6 = 50,
        ComboMatch = 110,
        ContainObjectives = 100,
        BreakBonus = 8,
        BreakGlass = 15,
        ActivateColorWheel = 150        
    }
    
    /// <summary>
    /// Generic mode and any mode not listed here both get the base scorer.
    /// </summary>
    public static AIPlayer Create(BoardSessionManager mgr)
    {
        if (mgr.Mode == GameMode.Generic)
        {
            return new AIPlayer();
        }
        
        if (mgr.Mode == GameMode.ClearBehindBoard)
        {
            return new ClearBehindAIPlayer();
        }
        
        if (mgr.Mode == GameMode.Collection)
        {
            return new CollectionAIPlayer();
        }
        
        if (mgr.Mode == GameMode.FindBehindBoard)
        {
            return new FindBehindAIPlayer();
        }

        return new AIPlayer();
    }

    protected Board GetBoard()
    {
        return SingletonGameObject<BoardManager>.Instance.CurrentBoard;
    }

    public BoardMoveData GetRandomMove()
    {
        return MatchSolver.GetRandomMove(GetBoard());
    }

    /// <summary>
    /// A single-board session uses the session's total targets, while other board types use the
    /// current targets. The dictionary maps content IDs to remaining counts, and a count of zero is
    /// treated as already met.
    /// </summary>
    protected virtual Dictionary<string, int> GetCurrentTargets()
    {
        Dictionary<string, int> targets = null;
        
        if (SingletonGameObject<BoardManager>.Instance.CurrentSession.CurrentBoardType ==
            GameBoardType.SingleBoard)
        {
            targets = SingletonGameObject<BoardManager>.Instance.CurrentSession.TotalTargets;
        }
        else
        {
            targets = SingletonGameObject<BoardManager>.Instance.CurrentSession.CurrentTargets;
        }

        return targets;
    }

    /// <summary>
    /// The base check does not change extraWeight, so it stays 0. A move counts if the first or
    /// second mover's content ID still has a positive remaining count.
    /// </summary>
    protected virtual bool ContainsCurrentObjective(BoardMoveData move, Dictionary<string, int> targets,
        out int extraWeight)
    {
        List<BoardBaseObject> movables = move.Movers;
        List<BoardBaseObject> affectedNeighbors = move.AffectedNeighbors;
        extraWeight = 0;

        if (targets.ContainsKey(movables[0].ContentID) &&
            targets[movables[0].ContentID] > 0)
        {
            return true;
        }

        if (movables.Count > 1 &&
            targets.ContainsKey(movables[1].ContentID) &&
            targets[movables[1].ContentID] > 0)
        {
            return true;
        }

        // Neighbors hit by the match count only if their type reacts to adjacent matches and they
        // still have a positive target count.
        if (affectedNeighbors != null)//Affected blocker
        {
            foreach (BoardBaseObject boardObject in affectedNeighbors)
            {
                if (!BoardPieceUtilities.IsAffectedByAdjcentMatch(boardObject.Info.Type))
                {
                    continue;
                }
                
                if (!targets.ContainsKey(boardObject.ContentID) ||
                    targets[boardObject.ContentID] == 0)
                {
                    continue;
                }

                // Types that do not care about color count right away. Color-dependent types count
                // only when the first mover's color matches them, and any other color-dependent
                // type is skipped.
                if (!BoardPieceUtilities.IsAffectedByColorAdjcentMatch(boardObject.Info.Type))
                {
                    return true;
                }
                else
                {
                    if (boardObject.Info.Type == BoardPieceType.ColorImmovable)
                    {
                        BoardPieceColor matchColor = movables[0].Info.Color;
                        BoardPieceColor? objectiveColor = ((ColorImmovableBlocker)boardObject).Info.Color;

                        if (matchColor == objectiveColor)
                        {
                            return true;
                        }
                    }
                    else if (boardObject.Info.Type == BoardPieceType.DualColorMovable)
                    {
                        // A dual-color blocker counts if the match color equals either its primary
                        // or its secondary color.
                        BoardPieceColor matchColor = movables[0].Info.Color;
                        DualColorMovableBlocker dualColoredItem = (DualColorMovableBlocker) boardObject;
                        if (matchColor == dualColoredItem.Info.Color ||
                            matchColor == dualColoredItem.Info.SecondaryColor)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Hook for a per-mode bonus, added after the objective check for the same move.
    /// </summary>
    protected virtual int SpecialWeightInMode(BoardMoveData move)
    {
        return 0;
    }

    private int GlobalBonusWeights(BoardMoveData move)
    {
        int weight = 0;

        if (WillActivateColorWheel(move))
        {
            weight += (int)MatchWeight.ActivateColorWheel;
        }

        return weight;
    }

    /// <summary>
    /// Moves with exactly two movers are treated as swaps and never score this bonus. For a
    /// regular-color match, it returns true when an adjacent color wheel lists that color as not
    /// yet enabled. For example, a red match next to a wheel whose red entry is false adds 150.
    /// </summary>
    private bool WillActivateColorWheel(BoardMoveData move)
    {
        if (move.Movers.Count == 2)
        {
            return false;
        }
        
        BoardPieceColor color = move.Movers[0].Info.Color;

        if (!BoardPieceUtilities.IsRegularColor(color))
        {
            return false;
        }

        var neighbors = move.AffectedNeighbors;
        foreach (BoardBaseObject neighbor in neighbors)
        {
            if (neighbor.Info.Type != BoardPieceType.ColorWheel)
            {
                continue;
            }

            Dictionary<BoardPieceColor, bool> isEnabled = ((ColorWheelBlocker)neighbor).EnabledColor;

            if (isEnabled.ContainsKey(color) && !isEnabled[color])
            {
                return true;
            }
        }
        
        return false;
    }

    public virtual BoardMoveData GetNextMove()
    {
        // An empty result means the board has no legal move, and the caller gets null.
        List<BoardMoveData> possibleMoves = MatchSolver.GetPossibleMoves(GetBoard());

        //no possible move
        if (possibleMoves.Count == 0)
        {
            return null;
        }

        Dictionary<string, int> targets = GetCurrentTargets();

        //Find the best move
        int maxWeight = 0;
        List<BoardMoveData> bestMoves = new List<BoardMoveData>();
        foreach (BoardMoveData move in possibleMoves)
        {
            int weight = 0;
            int extraTargetWeight = 0;

            //Include Targets
            if (targets != null && ContainsCurrentObjective(move, targets, out extraTargetWeight))
            {
                weight += (int) MatchWeight.ContainObjectives;
                weight += extraTargetWeight;
            }

            //Match count
            if (move.Movers.Count == 2)//2 are swapped
            {
                weight += (int) MatchWeight.ComboMatch;
            }
            else
            {
                if (move.CreatedBonus == null) //Only weight if no bonus created
                {
                    weight += (int) MatchWeight.Match3;
                }
                else
                {
                    // A created bonus of a type not listed below adds nothing for shape.
                    if (move.CreatedBonus.BonusType == BoardPieceType.HMatchFour ||
                        move.CreatedBonus.BonusType == BoardPieceType.VMatchFour)
                    {
                        weight += (int) MatchWeight.Match4;
                    }
                    else if (move.CreatedBonus.BonusType == BoardPieceType.MatchT)
                    {
                        weight += (int) MatchWeight.MatchT;
                    }
                    else if (move.CreatedBonus.BonusType == BoardPieceType.MatchL)
                    {
                        weight += (int) MatchWeight.MatchL;
                    }
                    else if (move.CreatedBonus.BonusType == BoardPieceType.MatchFive)
                    {
                        weight += (int) MatchWeight.Match5;
                    }
                    else if (move.CreatedBonus.BonusType == BoardPieceType.MatchSix)
                    {
                        weight += (int) MatchWeight.Match6;
                    }
                }
            }

            //Break Bonus create by adjacent match
            if (move.BonusBroken)
            {
                weight += (int) MatchWeight.BreakBonus;
            }

            // Example: a match that creates a horizontal four (20), reaches an objective (100) and
            // breaks a bonus (8) totals 128 before the color-wheel and mode bonuses.
            weight += GlobalBonusWeights(move);
            weight += SpecialWeightInMode(move);
            
            if (weight > maxWeight)
            {
                maxWeight = weight;
                bestMoves.Clear();
                bestMoves.Add(move);
            }
            else if (weight == maxWeight)
            {
                bestMoves.Add(move);
            }
        }

        if (bestMoves.Count == 0)
        {
            return null;
        }

        // Unity's integer Random.Range excludes its upper bound, so this picks uniformly among the
        // tied best moves.
        return bestMoves[Random.Range(0, bestMoves.Count)];
    }
}


/// <summary>
/// Scores a move by whether it passes the column of any collectible on the board. extraWeight is
/// always 0.
/// </summary>
public class CollectionAIPlayer : AIPlayer
{
    protected override bool ContainsCurrentObjective(BoardMoveData move, Dictionary<string, int> targets,
        out int extraWeight)
    {
        extraWeight = 0;
        Board board = GetBoard();
        List<BoardBaseObject> movers = move.Movers;
        List<BoardBaseObject> receivers = move.Receivers;
        List<BoardBaseObject> collectibles = new List<BoardBaseObject>();
        board.GetCollectibleCount(collectibles);
        // For each mover, its landing cell is its position shifted by its move side. A landing
        // cell counts if it is in the collectible's column at a row index no greater than the
        // collectible's row.
        foreach (BoardBaseObject collectible in collectibles)
        {
            int row = collectible.Info.Row;
            int col = collectible.Info.Column;
            
            foreach (BoardBaseObject mover in movers)
            {
                int moverIndex = movers.IndexOf(mover);
                int mvRow = mover.Info.Row + GravityUtils.OffsetRow(move.MoveSides[moverIndex]);
                int mvCol = mover.Info.Column + GravityUtils.OffsetCol(move.MoveSides[moverIndex]);

                if (mvRow <= row && mvCol == col)
                {
                    return true;
                }

                // A vertical four or T piece counts for any row in the collectible's column.
                if (mover.Info.Type == BoardPieceType.VMatchFour || mover.Info.Type == BoardPieceType.MatchT)
                {
                    if (mvCol == col)
                    {
                        return true;
                    }
                }
            }
            
            // Receivers are tested at their current position, with the same column rules as
            // movers.
            foreach (BoardBaseObject receiver in receivers)
            {
                if (receiver.Info.Row <= row && receiver.Info.Column == col)
                {
                    return true;
                }

                if (receiver.Info.Type == BoardPieceType.VMatchFour || receiver.Info.Type == BoardPieceType.MatchT)
                {
                    if (receiver.Info.Column == col)
                    {
                        return true;
                    }
                }
            }
        }
        
        return false;
    }
}

/// <summary>
/// Scores a move by the behind-board pieces under its cells that still have positive targets. The
/// first hit makes the move count, and each further hit adds 1 to extraWeight. For example, three
/// hits give true with extraWeight 2, so the move gets 102.
/// </summary>
public class ClearBehindAIPlayer : AIPlayer
{
    protected override bool ContainsCurrentObjective(BoardMoveData move, Dictionary<string, int> targets,
        out int extraWeight)
    {
        List<BoardBaseObject> movers = move.Movers;
        List<BoardBaseObject> receivers = move.Receivers;
        Board board = GetBoard();
        extraWeight = 0;

        bool containsTargets = false;
        // Movers are tested at their landing cell, which is their position shifted by their move
        // side.
        foreach (BoardBaseObject mover in movers)
        {
            int moverIndex = movers.IndexOf(mover);
            BehindBoardBaseObject behindBoardPiece =
                board.GetBehindBoardPiece(mover.Info.Row + GravityUtils.OffsetRow(move.MoveSides[moverIndex]),
                    mover.Info.Column + GravityUtils.OffsetCol(move.MoveSides[moverIndex]));

            if (behindBoardPiece != null && targets.ContainsKey(behindBoardPiece.ContentID) &&
                targets[behindBoardPiece.ContentID] > 0)
            {
                if (containsTargets)
                {
                    extraWeight++;
                }
                else
                {
                    containsTargets = true;
                }
            }
        }

        // Receivers are tested at the cell they already occupy.
        foreach (BoardBaseObject receiver in receivers)
        {
            BehindBoardBaseObject behindBoardPiece =
                board.GetBehindBoardPiece(receiver.Info.Row, receiver.Info.Column);

            if (behindBoardPiece != null && targets.ContainsKey(behindBoardPiece.ContentID) &&
                targets[behindBoardPiece.ContentID] > 0)
            {
                if (containsTargets)
                {
                    extraWeight++;
                }
                else
                {
                    containsTargets = true;
                }
            }
        }

        return containsTargets;
    }
}

/// <summary>
/// Scores moves by whether they land on visible hidden objects, and adds a glass bonus when any
/// touched cell has a behind-board piece.
/// </summary>
public class FindBehindAIPlayer : AIPlayer
{
    /// <summary>
    /// Reset at the start of each ContainsCurrentObjective call and read by SpecialWeightInMode for
    /// the same move.
    /// </summary>
    private bool _hasGlassBelow = false;

    /// <summary>
    /// The scan covers the object's cells: from its row down over its height, and from its column
    /// to the right over its width. A cell with no behind-board piece or one at layer 1 or below
    /// makes the object count as visible.
    /// </summary>
    private bool CanBeSeen(Board board, HiddenObject obj)
    {
        int row = obj.Info.Row;
        int col = obj.Info.Column;
        int width = obj.Width;
        int height = obj.Height;

        //Are there any tiles that covering the hidden object?
        for (int r = row; r > row - height; r--)
        {
            for (int c = col; c < col + width; c++)
            {
                BehindBoardBaseObject behindBoard = board.GetBehindBoardPiece(r, c);

                if (behindBoard == null || behindBoard.CurrentLayer <= 1)
                {
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// This sets _hasGlassBelow whenever the cell has a behind-board piece, even when it then
    /// returns false. It returns true only when the cell has a behind-board piece and a hidden
    /// object, and that object passes CanBeSeen.
    /// </summary>
    private bool HasHiddenObjectBelow(int row, int column)
    {
        Board board = GetBoard();
        
        BehindBoardBaseObject behindBoardItem = board.GetBehindBoardPiece(row, column);

        if (behindBoardItem != null)
        {
            _hasGlassBelow = true;
        }
        
        HiddenObject hidden = board.GetHiddenObject(row, column);
        if (behindBoardItem == null || hidden == null || !CanBeSeen(board, hidden))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The targets dictionary is not consulted. A hit means a hidden object that can be seen under
    /// a touched cell. The first hit sets the result, and each further hit adds 1 to extraWeight.
    /// </summary>
    protected override bool ContainsCurrentObjective(BoardMoveData move, Dictionary<string, int> targets,
        out int extraWeight)
    {
        List<BoardBaseObject> movers = move.Movers;
        List<BoardBaseObject> receivers = move.Receivers;
        extraWeight = 0;

        bool containsTargets = false;
        _hasGlassBelow = false;
        
        foreach (BoardBaseObject mover in movers)
        {
            int moverIndex = movers.IndexOf(mover);
            int row = mover.Info.Row + GravityUtils.OffsetRow(move.MoveSides[moverIndex]);
            int column = mover.Info.Column + GravityUtils.OffsetCol(move.MoveSides[moverIndex]);
            
            if (HasHiddenObjectBelow(row, column))
            {
                if (containsTargets)
                {
                    extraWeight++;
                }
                else
                {
                    containsTargets = true;
                }
            }
        }

        foreach (BoardBaseObject receiver in receivers)
        {
            int row = receiver.Info.Row;
            int column = receiver.Info.Column;

            if (HasHiddenObjectBelow(row, column))
            {
                if (containsTargets)
                {
                    extraWeight++;
                }
                else
                {
                    containsTargets = true;
                }
            }
        }

        return containsTargets;
    }

    /// <summary>
    /// Adds 15 when the preceding objective check for this move touched any behind-board piece.
    /// </summary>
    protected override int SpecialWeightInMode(BoardMoveData move)
    {
        if (_hasGlassBelow)
        {
            return (int)MatchWeight.BreakGlass;
        }

        return 0;
    }
}
