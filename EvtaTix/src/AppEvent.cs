/*
 * Event that carries one application lifecycle kind, which the constructor stores in EventType.
 */
using System;
using UnityEngine;

public class AppEvent : GameEvent
{
	public AppEvent (Type type) { 
		EventType = type;
	}

    public Type EventType;

    public enum Type
    {
        Start,
        Open,
        Close,
        Terminated,
        OutOfSync
    }
}
