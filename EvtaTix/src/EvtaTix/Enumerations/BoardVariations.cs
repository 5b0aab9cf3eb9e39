using UnityEngine;

/// <summary>
/// This is the data class for storing all the variations available for a particular board.
/// It is defined as bit masked values.
/// Any new variation to be added, please make sure you always add to it rather than modify the existing variation.
/// This is to avoid conflict in the bits.
/// </summary>
namespace EvtaTix.Enumerations
{
    /// <summary>
    /// Each member is a single bit, so a board can combine several. For example, SPECIFIC_GRAVITY |
    /// HARD_LEVEL is 3, and each flag is tested with a bitwise AND.
    /// </summary>
    public enum BoardVariations : uint //Warning : Should refrain from using the signed bit (31)
    {
        SPECIFIC_GRAVITY = 1 << 0, //0
        HARD_LEVEL       = 1 << 1, //1
    };
}
