/*
 * Flag set of match shapes, so one value can hold several at once; for example MatchFour | MatchT
 * gives 34.
 */
using System;

namespace EvtaTix.Match.Core
{
    [Flags]
    public enum ComboMatchType
    {
        None = 0,
        Regular = 1 << 0,  // 0b0000_0001 = 1
        MatchFour = 1 << 1,  // 0b0000_0010 = 2
        MatchFive = 1 << 2,  // 0b0000_0100 = 4
        MatchSix = 1 << 3,  // 0b0000_1000 = 8
        MatchL = 1 << 4,  // 0b0001_0000 = 16
        MatchT = 1 << 5,  // 0b0010_0000 = 32
    };
}
