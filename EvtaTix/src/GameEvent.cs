/*
 * Root type that every event dispatched through Events must derive from, plus a variant carrying
 * an Enum kind.
 */
using System;

public class GameEvent
{
}

public class AnalyzedGameEvent<T> : GameEvent
{
    public Enum EventType { get; set; }
}
