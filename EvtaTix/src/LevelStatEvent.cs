/*
 * Reports a level start, win or loss through Type.
 */
using System;

public class LevelStatEvent : GameEvent
{
    public enum EventType
    {
        Start,
        Win,
        Lose,
    }

    public EventType Type { get; set; }
}
