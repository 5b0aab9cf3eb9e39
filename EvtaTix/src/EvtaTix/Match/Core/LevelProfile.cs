using System.Collections.Generic;
using EvtaTix.Constants;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A level as saved: the boosters allowed in it, its board variations and one profile per
    /// difficulty.
    /// </summary>
    public class LevelProfile
    {
        List<BoosterType> _allowedBoosters = new List<BoosterType>();
        List<SingleLevelProfile> _levels = new List<SingleLevelProfile>();

        public List<BoosterType> AllowedBoosters
        {
            get { return _allowedBoosters; }
            set { _allowedBoosters = value; }
        }

        /// <summary>
        /// BoardVariations flags.
        /// </summary>
        public uint BoardVariationBitmask { get; set; }

        public List<SingleLevelProfile> Levels
        {
            get { return _levels; }
            set { _levels = value; }
        }

        /// <summary>
        /// The profile of that difficulty, or the first one when the level has no such difficulty.
        /// </summary>
        public SingleLevelProfile GetLevelByDifficulty(int difficulty)
        {
            foreach (SingleLevelProfile level in _levels)
            {
                if (level.DifficultyID == difficulty)
                {
                    return level;
                }
            }
            return _levels.Count > 0 ? _levels[0] : null;
        }

        /// <summary>
        /// A plain 9 by 9 Generic level, one profile per difficulty, with the first five boosters
        /// allowed (the most that the editor's boosters dialog holds). The objective is to match
        /// gems of two colours picked from the level number, more on harder difficulties.
        /// </summary>
        public static LevelProfile GenerateRandomLevel(int levelId)
        {
            LevelProfile profile = new LevelProfile();
            foreach (BoosterType booster in System.Enum.GetValues(typeof(BoosterType)))
            {
                if (booster != BoosterType.INVALID && profile.AllowedBoosters.Count < 5)
                {
                    profile.AllowedBoosters.Add(booster);
                }
            }

            System.Random random = new System.Random(levelId);
            BoardPieceColor first = (BoardPieceColor)random.Next((int)BoardPieceColor.Blue, (int)BoardPieceColor.Purple + 1);
            BoardPieceColor second = first;
            while (second == first)
            {
                second = (BoardPieceColor)random.Next((int)BoardPieceColor.Blue, (int)BoardPieceColor.Purple + 1);
            }

            for (int difficulty = 1; difficulty <= Constants.Constants.DifficultyLevelCount; difficulty++)
            {
                SingleLevelProfile level = new SingleLevelProfile();
                level.LevelID = levelId;
                level.DifficultyID = difficulty;
                level.Moves = 25 - 2 * difficulty;
                level.BoardType = GameBoardType.SingleBoard;
                level.GameType = GameMode.Generic;

                BoardProfile board = BoardProfile.GenerateNewBoard(Constants.Constants.VisibleBoardRowCount, Constants.Constants.VisibleBoardColCount);
                board.BoardObjectives.Objectives[BoardPieceUtilities.GetContentID(BoardPieceType.Gem, first)] = 10 + 5 * difficulty;
                board.BoardObjectives.Objectives[BoardPieceUtilities.GetContentID(BoardPieceType.Gem, second)] = 10 + 5 * difficulty;
                level.LevelBoards.Add(board);
                profile.Levels.Add(level);
            }
            return profile;
        }
    }
}
