/*
 * Maps board piece types onto combo match types so a swap of two pieces yields one value:
 * GetComboType converts each piece through ConvertType and joins them with a bitwise OR, so the
 * order of the two pieces does not change the result.
 */
namespace EvtaTix.Match.Core
{
    /// <summary>
    /// utility functions for handling match types during swaps
    /// </summary>
    public static class ComboMatchTypeUtilities
    {
        public static ComboMatchType GetComboType(BoardPieceType type1, BoardPieceType type2)
        {
            // For example, a Gem swapped with an HMatchFour gives Regular | MatchFour, while two
            // Gems give Regular alone.
            return ConvertType(type1) | ConvertType(type2);
        }
        private static ComboMatchType ConvertType(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.Gem:
                    return ComboMatchType.Regular;
                case BoardPieceType.HMatchFour:
                case BoardPieceType.VMatchFour:
                    return ComboMatchType.MatchFour;
                case BoardPieceType.MatchFive:
                    return ComboMatchType.MatchFive;
                case BoardPieceType.MatchSix:
                    return ComboMatchType.MatchSix;
                case BoardPieceType.MatchT:
                    return ComboMatchType.MatchT;
                case BoardPieceType.MatchL:
                    return ComboMatchType.MatchL;
                // Any piece type not listed above maps to None.
                default:
                    return ComboMatchType.None;
            }
        }
    }
}
