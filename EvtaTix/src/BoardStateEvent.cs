/*
 * Board state event: the Event property names the kind, and the previous and current states are
 * recorded as System.Type values.
 */
using UnityEngine;
using System;

public class BoardStateEvent : GameEvent
{
	// Properties
	public StateEvent Event { get; set; }

	public Type PreviousStateType { get; set; }
	public Type CurrentStateType { get; set; }

	public enum StateEvent
	{
		STATE_BEGIN,
		STATE_CHANGED,
		MULTI_BOARD_DONE_SCROLLING,
		FIRST_BOARD_PIECE_SELECTED,
        PRE_LEVEL_SEQUENCE_COMPLETED
	}
}
