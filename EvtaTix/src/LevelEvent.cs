/*
 * Level-progress event: one EventType kind plus level, difficulty, combo, move, score and bundle
 * fields, all settable.
 */
using System;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using UnityEngine;

public class LevelEvent : GameEvent
{
    public enum EventType
    {
        Start,
        MovePurchased,
        AreaCompleted,
        LevelComplete,
        ComboPlayed,
        FollowCollectible,
        Shuffle,
        OutOfMoves,
        Success,
        Fail,
        Quit,
    }

    public int LevelID { get; set; }

    public int DifficultyID { get; set; }

    public ComboMatchType ComboType { get; set; }

    public EventType Type { get; set; }

    /// <summary>
    /// Plain ints with no range checks; any that are not set read as 0.
    /// </summary>
    public int MovesRemaining { get; set; }

    public int MovesMade { get; set; }

    public int Score { get; set; }

    /// <summary>
    /// Reference-typed, so it is null unless a raiser sets it.
    /// </summary>
    public BundleInfo Bundle { get; set; }
}
