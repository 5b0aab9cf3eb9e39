/*
 * Match event whose kind is a Type member, with a static table of base scores per kind.
 */
using System;
using System.Collections.Generic;

public class MatchEvent : AnalyzedGameEvent<MatchEvent>
{
    public enum Type
    {
        Destroy,
        Match3,
        LayerRemoval,
        RegularBlocker,
        Match4,
        MatchL,
        MatchT,
        Match5,
        Match6,
        Collect,
        SpecialBonus,
    }

    /// <summary>
    /// Keys are boxed Type values, so a lookup matches only with a MatchEvent.Type, not with
    /// another enum of the same number; for example, Scores[Type.Match4] gives 200. The table is
    /// static and writable, and every user shares it.
    /// </summary>
    public static Dictionary<Enum, int> Scores = new Dictionary<Enum, int>()
    {
        { Type.Destroy, 25},
        { Type.Match3, 75},
        { Type.Match4, 200},
        { Type.MatchL, 350},
        { Type.MatchT, 350},
        { Type.Match5, 500},
        { Type.Match6, 1000},
        { Type.LayerRemoval, 100},
        { Type.RegularBlocker, 100},
        { Type.Collect, 750},
        { Type.SpecialBonus, 500},
    };

    public int Multipler { get; set; }
}
