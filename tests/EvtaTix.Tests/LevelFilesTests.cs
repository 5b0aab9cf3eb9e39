/*
 * Loads each level of region one, 101 to 106, at each difficulty through a fresh LevelManager and
 * checks its ids, moves, single board, targets and the far corners of its grids; an id with no
 * level gives null.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using Xunit;

public class LevelFilesTests : EngineTest
{
    [Fact]
    public void EveryLevelOfRegionOneLoadsAtEachDifficultyAndAMissingLevelGivesNone()
    {
        var levels = new GameObject("LevelManager").AddComponent<LevelManager>();

        for (int levelId = 101; levelId <= 106; levelId++)
        {
            for (int difficulty = 1; difficulty <= EvtaTix.Constants.Constants.DifficultyLevelCount; difficulty++)
            {
                SingleLevelProfile level = levels.GetLevelProfile(levelId, difficulty);

                Assert.NotNull(level);
                Assert.Equal(levelId, level.LevelID);
                Assert.Equal(difficulty, level.DifficultyID);
                Assert.True(level.Moves > 0);
                BoardProfile board = Assert.Single(level.LevelBoards);
                Assert.NotEmpty(level.GetTotalTargets());
                // Reading the last row and column throws if a grid is smaller than the board's
                // counts, and the spawner and slot cells must carry their own row or column.
                Assert.NotNull(board.BoardPieces[board.RowCount - 1, board.ColumnCount - 1]);
                Assert.Equal(board.RowCount - 1, board.Spawners[board.RowCount - 1, 0].Row);
                Assert.Equal(board.ColumnCount - 1, board.Slots[0, board.ColumnCount - 1].Column);
            }
        }

        Assert.Null(levels.GetLevelProfile(999, 1));
    }
}
