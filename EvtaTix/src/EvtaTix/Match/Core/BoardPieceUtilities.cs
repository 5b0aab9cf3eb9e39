using System.Collections.Generic;
using System.Text;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// What each piece type and colour does, and the ids and colours used to create pieces.
    /// </summary>
    public static class BoardPieceUtilities
    {
        static readonly List<BoardPieceColor> RegularColors = new List<BoardPieceColor>
        {
            BoardPieceColor.Blue,
            BoardPieceColor.Red,
            BoardPieceColor.Yellow,
            BoardPieceColor.Orange,
            BoardPieceColor.Green,
            BoardPieceColor.Purple,
        };

        /// <summary>
        /// The first count regular colours, in colour order (a five-colour wheel has no purple).
        /// </summary>
        public static List<BoardPieceColor> GetColorByOrder(int count)
        {
            return RegularColors.GetRange(0, System.Math.Max(0, System.Math.Min(count, RegularColors.Count)));
        }

        public static bool IsRegularColor(BoardPieceColor color)
        {
            return color >= BoardPieceColor.Blue && color <= BoardPieceColor.Purple;
        }

        public static bool IsBonusPiece(this BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.HMatchFour:
                case BoardPieceType.VMatchFour:
                case BoardPieceType.MatchT:
                case BoardPieceType.MatchL:
                case BoardPieceType.MatchFive:
                case BoardPieceType.MatchSix:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gems and bonus pieces: the pieces that may be turned into something else.
        /// </summary>
        public static List<BoardPieceType> GetRegularAndBonusTypes()
        {
            return new List<BoardPieceType>
            {
                BoardPieceType.Gem,
                BoardPieceType.HMatchFour,
                BoardPieceType.VMatchFour,
                BoardPieceType.MatchT,
                BoardPieceType.MatchL,
                BoardPieceType.MatchFive,
                BoardPieceType.MatchSix,
            };
        }

        /// <summary>
        /// Whether a bonus blast reaches the piece; collectibles only leave through collectors.
        /// </summary>
        public static bool ShouldAffectByBonus(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.Collectible:
                case BoardPieceType.BonusCombo:
                case BoardPieceType.Booster:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Blockers that take a hit when a match is made next to them.
        /// </summary>
        public static bool IsAffectedByAdjcentMatch(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.MultiLayeredBlocker:
                case BoardPieceType.ColorImmovable:
                case BoardPieceType.TwoByTwoImmovable:
                case BoardPieceType.ColorWheel:
                case BoardPieceType.ObjectCreator:
                case BoardPieceType.ColorChangingBlocker:
                case BoardPieceType.FilmCanisterBlocker:
                case BoardPieceType.DualColorMovable:
                case BoardPieceType.LighthouseBlocker:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Blockers that take the colour of each match next to them rather than a plain hit.
        /// </summary>
        public static bool IsAffectedByColorAdjcentMatch(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.ColorWheel:
                case BoardPieceType.ColorImmovable:
                case BoardPieceType.DualColorMovable:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pieces that a shuffle may move.
        /// </summary>
        public static bool IsShufflable(BoardPieceType type)
        {
            return type == BoardPieceType.Gem || type.IsBonusPiece();
        }

        /// <summary>
        /// Rolls a colour from cumulative weights (each entry holds the sum of the weights up to and
        /// including its colour, the last one 1), drawn from the board session's random numbers.
        /// </summary>
        public static BoardPieceColor SpawnRandomColor(List<KeyValuePair<BoardPieceColor, float>> cumulativeProb)
        {
            if (cumulativeProb == null || cumulativeProb.Count == 0)
            {
                return RegularColors[RandomNumberManager.Instance.Range(0, RegularColors.Count)];
            }

            float roll = RandomNumberManager.Instance.GenerateFloat();
            foreach (KeyValuePair<BoardPieceColor, float> entry in cumulativeProb)
            {
                if (roll < entry.Value)
                {
                    return entry.Key;
                }
            }
            return cumulativeProb[cumulativeProb.Count - 1].Key;
        }

        /// <summary>
        /// Content id of a rainbow piece, e.g. RAINBOW_MATCH_FIVE, or RAINBOW_MATCH_FIVE_RED for one
        /// tied to a colour.
        /// </summary>
        public static string GetRainbowPieceID(BoardPieceType type, BoardPieceColor color)
        {
            string id = "RAINBOW_" + ToContentKey(type.ToString());
            if (IsRegularColor(color))
            {
                id += "_" + color.ToString().ToUpper();
            }
            return id;
        }

        /// <summary>
        /// Content id (sprite and objective key) of a piece: colour and type for coloured pieces,
        /// e.g. RED_GEM or BLUE_H_MATCH_FOUR, the type alone for the others, e.g. COLLECTIBLE.
        /// </summary>
        public static string GetContentID(BoardPieceType type, BoardPieceColor color)
        {
            if (color == BoardPieceColor.Rainbow)
            {
                return GetRainbowPieceID(type, BoardPieceColor.NoColor);
            }
            if ((int)type < (int)BoardPieceType.MultiLayeredBlocker && IsRegularColor(color))
            {
                return color.ToString().ToUpper() + "_" + ToContentKey(type.ToString());
            }
            return ToContentKey(type.ToString());
        }

        /// <summary>
        /// HMatchFour gives H_MATCH_FOUR.
        /// </summary>
        static string ToContentKey(string name)
        {
            StringBuilder key = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool wordStart = i > 0 && char.IsUpper(c) &&
                                 (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1])));
                if (wordStart)
                {
                    key.Append('_');
                }
                key.Append(char.ToUpper(c));
            }
            return key.ToString();
        }
    }
}
